// Stands in for Unity's Transform and RectTransform: the hierarchy with local and world position,
// rotation and scale. Every GameObject here carries a RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        Vector3 LossyScale => parentField == null ? localScl : Vector3.Scale(parentField.LossyScale, localScl);

        public Vector3 position
        {
            get => parentField == null ? localPos : parentField.position + parentField.rotation * Vector3.Scale(parentField.LossyScale, localPos);
            set => localPos = parentField == null ? value
                : Vector3.Scale(Inverse(parentField.LossyScale), Quaternion.Inverse(parentField.rotation) * (value - parentField.position));
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRot : parentField.rotation * localRot;
            set => localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent { get => parentField; set => SetParent(value); }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var pos = position;
            var rot = rotation;
            var scl = LossyScale;
            parentField?.children.Remove(this);
            parentField = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScl = parent == null ? scl : Vector3.Scale(Inverse(parent.LossyScale), scl);
            }
            if (parent != null) Host.MoveToScene(gameObject, parent.gameObject.sceneData, parent.gameObject.isPrefab);
            Host.Sync(gameObject);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place in this stub, since only a parent's children list
            // is reordered. Unity also moves a root to the end of its scene's root order.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => localPos;
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }

        /// <summary>
        /// The size goes straight into sizeDelta. That matches Unity only when the anchors on that
        /// axis coincide, since Unity also subtracts the parent's size times the anchor spread.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }
    }
}
