// Stand-in for Unity's engine (UnityEngine.Object): names, Instantiate (deep clone, see Cloner),
// Destroy at the end of the frame, DestroyImmediate, and destroyed objects comparing equal to null.
namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int m_id = ++s_nextId;
        internal bool m_destroyed;
        string m_name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        public HideFlags hideFlags { get; set; }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }

        /// <summary>A copy of original: for a GameObject or Component its whole hierarchy, named name + "(Clone)".</summary>
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }

        /// <summary>Destroyed at the end of the current frame (EngineHost.Step).</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            EngineHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            if (obj.IsAsset && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            obj.DestroyNow();
        }

        internal virtual bool IsAsset { get { return false; } }
        internal virtual void DestroyNow() { m_destroyed = true; }

        static bool Same(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return a.m_destroyed;
            if (ReferenceEquals(a, null)) return b.m_destroyed;
            return false;
        }

        public static bool operator ==(Object a, Object b) { return Same(a, b); }
        public static bool operator !=(Object a, Object b) { return !Same(a, b); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return Same(this, other as Object);
        }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }
}
