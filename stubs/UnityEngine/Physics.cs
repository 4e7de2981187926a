// Stand-in for Unity's engine (UnityEngine.Collider, BoxCollider, Rigidbody, Collision): box colliders
// with oriented world bounds and rigidbodies moved by velocity, force, drag and gravity. Contacts and
// messages are worked out by PhysicsWorld each fixed step.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody on this object or the nearest ancestor that has one.</summary>
        internal Rigidbody AttachedBody()
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                Rigidbody rb = t.m_gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        /// <summary>World centre, unit axes and half extents of the collider's box.</summary>
        internal virtual bool WorldBox(ref PhysicsWorld.Box box) { return false; }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool WorldBox(ref PhysicsWorld.Box box)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            box.Centre = t.TransformPoint(m_Center);
            box.X = r * Vector3.right;
            box.Y = r * Vector3.up;
            box.Z = r * Vector3.forward;
            Vector3 s = Vector3.Scale(t.lossyScale, m_Size) * 0.5f;
            box.Half = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return true;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_DetectCollisions = true;
        Vector3 m_velocity, m_force;

        public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }

        /// <summary>A kinematic body follows its transform; becoming kinematic drops its velocity.</summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                m_IsKinematic = value;
                if (value) { m_velocity = Vector3.zero; m_force = Vector3.zero; }
            }
        }

        /// <summary>A force (ForceMode.Force) applied over the next fixed step: velocity changes by force / mass * dt.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            if (!m_IsKinematic) m_force += force;
        }

        internal void Integrate(float dt, Vector3 gravity)
        {
            if (m_IsKinematic) return;
            m_velocity += m_force * (dt / m_Mass);
            if (m_UseGravity) m_velocity += gravity * dt;
            m_force = Vector3.zero;
            if (m_Drag > 0f) m_velocity *= 1f / (1f + m_Drag * dt);
            if (m_velocity.x != 0f || m_velocity.y != 0f || m_velocity.z != 0f)
                transform.position = transform.position + m_velocity * dt;
        }
    }

    /// <summary>What OnCollisionEnter receives: the other side of the contact.</summary>
    public class Collision
    {
        readonly Collider m_collider;
        readonly Rigidbody m_body;

        internal Collision(Collider other, Rigidbody otherBody)
        {
            m_collider = other;
            m_body = otherBody;
        }

        /// <summary>The transform of the object hit: its rigidbody's if it has one, else its collider's.</summary>
        public Transform transform { get { return m_body != null ? m_body.transform : m_collider.transform; } }
    }
}
