// Stand-in for Unity's engine (UnityEngine.GameObject): components, active flags, layer, tag,
// Find and SendMessage. A GameObject is either in the scene or a prefab asset (no lifecycle).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>(3);
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true;
        internal readonly bool m_isAsset;
        int m_layer;

        public GameObject() : this("New Game Object") {}

        public GameObject(string name) : this(name, false)
        {
            EngineHost.AddObject(this);
        }

        /// <summary>Unregistered: the cloner registers scene copies itself; assets stay out of the scene.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_isAsset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        internal override bool IsAsset { get { return m_isAsset; } }

        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer
        {
            get { return m_layer; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                m_layer = value;
            }
        }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (!m_isAsset && !m_destroyed && was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type.");
            if (type == typeof(Transform)) return null;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_isAsset)
            {
                EngineHost.RegisterComponent(c);
                if (activeInHierarchy) EngineHost.Awaken(c);
            }
            return c;
        }

        /// <summary>The first component that is a T (subclasses match).</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>Components of this object and its descendants, depth first, skipping inactive objects unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(m_transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.m_gameObject.m_activeSelf) return;
            foreach (Component c in t.m_gameObject.m_components)
                if (c is T) found.Add((T)(object)c);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), includeInactive, found);
        }

        /// <summary>A new object named after the shape, with a MeshRenderer and a BoxCollider around the shape.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // Every shape gets a BoxCollider sized to its bounds and no MeshFilter, unlike Unity.
            // Unity adds a MeshFilter, gives spheres, capsules and cylinders round colliders, and
            // gives planes and quads mesh colliders.
            Vector3 size = type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f) : type == PrimitiveType.Plane ? new Vector3(10f, 0f, 10f)
                : type == PrimitiveType.Capsule ? new Vector3(1f, 2f, 1f) : type == PrimitiveType.Cylinder ? new Vector3(1f, 2f, 1f) : Vector3.one;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>An active scene object with this name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.s_objects)
                if (!go.m_destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        /// <summary>Calls the named method (any access, none or one parameter) on every script of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                System.Reflection.MethodInfo m = Messages.Named(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Messages.Call(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (!m_isAsset && activeInHierarchy) EngineHost.ActivationChanged(this, false);
            DestroyTree();
            m_transform.Detach();
        }

        void DestroyTree()
        {
            for (int i = m_transform.childCount - 1; i >= 0; i--) m_transform.GetChild(i).m_gameObject.DestroyTree();
            foreach (Component c in m_components.ToArray()) c.Release();
            m_components.Clear();
            m_destroyed = true;
            if (!m_isAsset) EngineHost.RemoveObject(this);
        }
    }
}
