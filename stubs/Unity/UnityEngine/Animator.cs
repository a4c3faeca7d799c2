// Stand-in for Unity's Animator: no state machine runs, so a trigger changes nothing that the app reads.
namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }
}
