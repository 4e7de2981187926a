// Stand-in for Unity's engine (UnityEngine.Transform): the hierarchy and the local and world pose. The
// world pose is cached and recomputed after a change above it; assigning parent keeps the world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        List<Transform> m_children;
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        bool m_worldValid;
        Vector3 m_worldPosition, m_worldScale;
        Quaternion m_worldRotation;

        internal Transform() {}

        public Transform parent
        {
            get { return m_parent; }
            set { SetParentKeepWorld(value); }
        }

        public int childCount { get { return m_children == null ? 0 : m_children.Count; } }
        /// <summary>
        /// With no children this throws NullReferenceException, and past the last child
        /// ArgumentOutOfRangeException, where Unity throws its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }

        /// <summary>The direct child with this name, or null.</summary>
        public Transform Find(string name)
        {
            // Only direct children are matched, on their whole name; a name containing '/' is
            // never split into a path here, unlike Unity, whose Find walks such a path down the
            // hierarchy.
            for (int i = 0; i < childCount; i++)
                if (m_children[i].name == name) return m_children[i];
            return null;
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; Invalidate(); } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = Quaternion.Normalize(value); Invalidate(); } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; Invalidate(); } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { Validate(); return m_worldPosition; }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { Validate(); return m_worldRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        internal Vector3 lossyScale { get { Validate(); return m_worldScale; } }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }

        /// <summary>A point in this transform's local space, in world space.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Validate();
            return m_worldPosition + m_worldRotation * Vector3.Scale(m_worldScale, point);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Validate();
            Vector3 p = Quaternion.Inverse(m_worldRotation) * (point - m_worldPosition);
            return new Vector3(Div(p.x, m_worldScale.x), Div(p.y, m_worldScale.y), Div(p.z, m_worldScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        void Validate()
        {
            if (m_worldValid) return;
            if (m_parent == null)
            {
                m_worldPosition = m_localPosition;
                m_worldRotation = m_localRotation;
                m_worldScale = m_localScale;
            }
            else
            {
                m_worldPosition = m_parent.TransformPoint(m_localPosition);
                m_worldRotation = m_parent.m_worldRotation * m_localRotation;
                m_worldScale = Vector3.Scale(m_parent.m_worldScale, m_localScale);
            }
            m_worldValid = true;
        }

        // A valid world pose implies a valid parent, so an invalid node has only invalid descendants.
        void Invalidate()
        {
            if (!m_worldValid) return;
            m_worldValid = false;
            if (m_children != null)
                for (int i = 0; i < m_children.Count; i++) m_children[i].Invalidate();
        }

        void SetParentKeepWorld(Transform newParent)
        {
            if (newParent == m_parent) return;
            for (Transform t = newParent; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Cannot parent a transform under its own child."); return; }
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            bool wasActive = m_gameObject.activeInHierarchy;
            Detach();
            if (newParent != null) Attach(newParent);
            if (newParent == null) m_localScale = s;
            else
            {
                Vector3 ps = newParent.lossyScale;
                m_localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            this.position = p;
            this.rotation = r;
            bool active = m_gameObject.activeInHierarchy;
            if (active != wasActive && !IsAsset && !m_gameObject.m_destroyed) EngineHost.ActivationChanged(m_gameObject, active);
        }

        internal void Attach(Transform newParent)
        {
            m_parent = newParent;
            if (newParent.m_children == null) newParent.m_children = new List<Transform>();
            newParent.m_children.Add(this);
            m_worldValid = true;
            Invalidate();
        }

        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = null;
            m_worldValid = true;
            Invalidate();
        }
    }
}
