// Stand-in for Unity's Transform and RectTransform: a parent/children tree with positions kept as plain values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;

        public Vector3 position
        {
            // World position is the parent's world position plus localPosition, so unlike Unity,
            // parent rotation and scale have no effect.
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }
        /// <summary>
        /// Unlike Unity, this reads and writes the local rotation and does not compose it with the
        /// parents' rotations.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentValue == p) return;
            bool before = gameObject.activeInHierarchy;
            Vector3 world = position;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            // Only the world position is kept on reparenting, whereas Unity also keeps world
            // rotation and scale.
            if (worldPositionStays) position = world;
            UnityHost.Player.ActiveChanged(gameObject, before);
        }

        public Transform GetChild(int index) => children[index];
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            var list = parentValue.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Both conversions only add or subtract the position, where Unity also applies rotation
        /// and scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 worldPoint) => worldPoint - position;
        public Vector3 TransformPoint(Vector3 localPoint) => position + localPoint;

        internal void CopyFrom(Transform o)
        {
            localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
            if (this is RectTransform r && o is RectTransform s)
            {
                r.sizeDelta = s.sizeDelta; r.pivot = s.pivot; r.anchorMin = s.anchorMin; r.anchorMax = s.anchorMax;
                r.offsetMin = s.offsetMin; r.offsetMax = s.offsetMax;
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> Walk(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToList())
                foreach (var t in c.Walk(includeInactive)) yield return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// The size comes from sizeDelta alone; unlike Unity, the anchors and the parent's size do
        /// not stretch it.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            Vector3 p = position;
            corners[0] = p + new Vector3(r.xMin, r.yMin);
            corners[1] = p + new Vector3(r.xMin, r.yMax);
            corners[2] = p + new Vector3(r.xMax, r.yMax);
            corners[3] = p + new Vector3(r.xMax, r.yMin);
        }
    }
}
