// Stand-in for Unity's engine (UnityEngine.Component and UnityEngine.Behaviour): the parts attached to a
// GameObject; Behaviour adds the enabled flag (OnEnable/OnDisable on change while active).
namespace UnityEngine
{
    /// <summary>
    /// Unity's Component also has tag, CompareTag and SendMessage; this stub lacks them.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }

        internal override string GetName() { return m_gameObject.name; }
        internal override void SetName(string value) { m_gameObject.name = value; }
        internal override bool IsAsset { get { return m_gameObject.m_isAsset; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
            Behaviour b = this as Behaviour;
            if (b != null && b.m_Enabled && m_awoken && !IsAsset && m_gameObject.activeInHierarchy) Messages.Send(this, Messages.ON_DISABLE);
            Release();
            m_gameObject.m_components.Remove(this);
        }

        /// <summary>Marks destroyed and unregisters; OnDestroy when it was awoken.</summary>
        internal void Release()
        {
            if (m_destroyed) return;
            if (m_awoken && !IsAsset) Messages.Send(this, Messages.ON_DESTROY);
            m_destroyed = true;
            if (!IsAsset) EngineHost.UnregisterComponent(this);
        }
    }

    /// <summary>
    /// Unity also has isActiveAndEnabled here.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (m_awoken && !m_destroyed && !IsAsset && m_gameObject.activeInHierarchy)
                    Messages.Send(this, value ? Messages.ON_ENABLE : Messages.ON_DISABLE);
            }
        }
    }
}
