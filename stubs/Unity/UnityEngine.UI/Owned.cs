// Stand-in helper (not a Unity API): per-instance state of UI components, so that a clone made by Instantiate gets its own.
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Instantiate copies a component's fields memberwise; a value held in this struct is renewed (or copied)
    /// the first time a clone reads it, so clones don't share event listeners or lists with their original,
    /// as in Unity, where runtime listeners are not copied.
    /// </summary>
    internal struct Owned<T> where T : class, new()
    {
        object owner;
        T value;

        public T Get(object o, Func<T, T> copy = null)
        {
            if (!ReferenceEquals(owner, o))
            {
                value = value == null || copy == null ? new T() : copy(value);
                owner = o;
            }
            return value;
        }

        public void Set(object o, T v) { owner = o; value = v; }
    }
}
