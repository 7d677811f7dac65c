// Stand-in for the game engine: placement of an object in its parent chain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition = Vector3.zero;

        public Transform parent { get; private set; }
        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>World-space position.</summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        private Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 lossyScale
        {
            get
            {
                var s = parent == null ? Vector3.one : parent.lossyScale;
                // Scales multiply axis by axis and rotations are ignored, so with a rotated parent
                // and uneven scale this differs from Unity's lossyScale.
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            var scaled = new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            var local = localPosition + localRotation * scaled;
            return parent == null ? local : parent.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = parent == null ? point : parent.InverseTransformPoint(point);
            var v = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        /// <summary>Keeps the local placement, as instantiating under a parent does.</summary>
        internal void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }
}
