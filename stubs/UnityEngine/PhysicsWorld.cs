// Stand-in for Unity's engine (the physics scene): each fixed step moves the dynamic rigidbodies, then finds
// touching pairs of enabled box colliders on active objects (sort and sweep, then an oriented-box test),
// only pairs where at least one side has a Rigidbody and whose layers collide (ProjectSettings), and sends
// OnTriggerEnter / OnCollisionEnter once per pair until the two part. No collision response. Not Unity API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal struct Box { public Vector3 Centre, X, Y, Z, Half; }

        struct Entry
        {
            public Collider Collider;
            public Rigidbody Body;
            public Box Box;
            public Vector3 Lo, Hi;
            public float Min, Max;
        }

        struct Contact
        {
            public Collider A, B;
            public Rigidbody BodyA, BodyB;
            public bool Trigger;
        }

        /// <summary>
        /// Gravity here is a fixed readonly value equal to Unity's default, whereas Unity lets
        /// scripts change Physics.gravity.
        /// </summary>
        static readonly Vector3 GRAVITY = new Vector3(0f, -9.81f, 0f);
        static readonly List<Collider> s_colliders = new List<Collider>();
        static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        static HashSet<long> s_touching = new HashSet<long>(), s_next = new HashSet<long>();
        static readonly List<Contact> s_contacts = new List<Contact>();
        static Entry[] s_entries = new Entry[256];
        static readonly IComparer<Entry> BY_MIN = Comparer<Entry>.Create((a, b) => a.Min.CompareTo(b.Min));
        static bool s_dirty;

        internal static void Add(Component c)
        {
            if (c is Collider) s_colliders.Add((Collider)c);
            else if (c is Rigidbody) s_bodies.Add((Rigidbody)c);
        }

        internal static void Removed() { s_dirty = true; }

        internal static void Clear()
        {
            s_colliders.Clear();
            s_bodies.Clear();
            s_touching.Clear();
        }

        internal static void Step(float dt)
        {
            if (s_dirty)
            {
                s_colliders.RemoveAll(c => c.m_destroyed);
                s_bodies.RemoveAll(b => b.m_destroyed);
                s_dirty = false;
            }
            for (int i = 0; i < s_bodies.Count; i++)
            {
                Rigidbody rb = s_bodies[i];
                if (!rb.m_destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(dt, GRAVITY);
            }
            int n = Gather();
            FindContacts(n);
            HashSet<long> swap = s_touching;
            s_touching = s_next;
            s_next = swap;
            s_next.Clear();
            for (int i = 0; i < n; i++) s_entries[i] = default(Entry);
            foreach (Contact c in s_contacts.ToArray()) Dispatch(c);
            s_contacts.Clear();
        }

        static int Gather()
        {
            int n = 0;
            foreach (Collider c in s_colliders)
            {
                if (c.m_destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                Rigidbody rb = c.AttachedBody();
                if (rb != null && !rb.detectCollisions) continue;
                Entry e = new Entry { Collider = c, Body = rb };
                if (!c.WorldBox(ref e.Box)) continue;
                Vector3 ext = Extent(e.Box);
                e.Lo = e.Box.Centre - ext;
                e.Hi = e.Box.Centre + ext;
                if (n == s_entries.Length) Array.Resize(ref s_entries, n * 2);
                s_entries[n++] = e;
            }
            // Sweep along the axis where the boxes spread most.
            Vector3 mean = Vector3.zero, sq = Vector3.zero;
            for (int i = 0; i < n; i++) { Vector3 p = s_entries[i].Box.Centre; mean += p; sq += Vector3.Scale(p, p); }
            int axis = 0;
            if (n > 0)
            {
                Vector3 var = sq / n - Vector3.Scale(mean / n, mean / n);
                axis = var.x >= var.y && var.x >= var.z ? 0 : (var.y >= var.z ? 1 : 2);
            }
            for (int i = 0; i < n; i++) { s_entries[i].Min = s_entries[i].Lo[axis]; s_entries[i].Max = s_entries[i].Hi[axis]; }
            Array.Sort(s_entries, 0, n, BY_MIN);
            return n;
        }

        static Vector3 Extent(Box b)
        {
            return new Vector3(
                Mathf.Abs(b.X.x) * b.Half.x + Mathf.Abs(b.Y.x) * b.Half.y + Mathf.Abs(b.Z.x) * b.Half.z,
                Mathf.Abs(b.X.y) * b.Half.x + Mathf.Abs(b.Y.y) * b.Half.y + Mathf.Abs(b.Z.y) * b.Half.z,
                Mathf.Abs(b.X.z) * b.Half.x + Mathf.Abs(b.Y.z) * b.Half.y + Mathf.Abs(b.Z.z) * b.Half.z);
        }

        static void FindContacts(int n)
        {
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n && s_entries[j].Min <= s_entries[i].Max; j++)
                {
                    Entry a = s_entries[i], b = s_entries[j];
                    if (a.Body == null && b.Body == null) continue;
                    if (a.Body != null && ReferenceEquals(a.Body, b.Body)) continue;
                    if (a.Lo.x > b.Hi.x || b.Lo.x > a.Hi.x || a.Lo.y > b.Hi.y || b.Lo.y > a.Hi.y || a.Lo.z > b.Hi.z || b.Lo.z > a.Hi.z) continue;
                    if (!Layers.Collide(a.Collider.gameObject.layer, b.Collider.gameObject.layer)) continue;
                    bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    // Solid contacts report only when a dynamic body takes part, as in Unity.
                    if (!trigger && !(a.Body != null && !a.Body.isKinematic) && !(b.Body != null && !b.Body.isKinematic)) continue;
                    if (!Overlap(a.Box, b.Box)) continue;
                    int ia = a.Collider.m_id, ib = b.Collider.m_id;
                    long key = ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
                    // A pair that stops touching just drops out of this set, and no exit or stay
                    // message is ever sent for it. Unity sends OnTriggerExit, OnTriggerStay,
                    // OnCollisionExit and OnCollisionStay as well.
                    s_next.Add(key);
                    if (!s_touching.Contains(key))
                        s_contacts.Add(new Contact { A = a.Collider, B = b.Collider, BodyA = a.Body, BodyB = b.Body, Trigger = trigger });
                }
            }
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        static bool Overlap(Box a, Box b)
        {
            Vector3[] ax = { a.X, a.Y, a.Z }, bx = { b.X, b.Y, b.Z };
            float[] ah = { a.Half.x, a.Half.y, a.Half.z }, bh = { b.Half.x, b.Half.y, b.Half.z };
            var r = new float[3, 3];
            var abs = new float[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) { r[i, j] = Vector3.Dot(ax[i], bx[j]); abs[i, j] = Mathf.Abs(r[i, j]) + 1e-6f; }
            Vector3 d = b.Centre - a.Centre;
            float[] t = { Vector3.Dot(d, ax[0]), Vector3.Dot(d, ax[1]), Vector3.Dot(d, ax[2]) };
            for (int i = 0; i < 3; i++)
                if (Mathf.Abs(t[i]) > ah[i] + bh[0] * abs[i, 0] + bh[1] * abs[i, 1] + bh[2] * abs[i, 2]) return false;
            for (int j = 0; j < 3; j++)
                if (Mathf.Abs(t[0] * r[0, j] + t[1] * r[1, j] + t[2] * r[2, j]) > bh[j] + ah[0] * abs[0, j] + ah[1] * abs[1, j] + ah[2] * abs[2, j]) return false;
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = ah[i1] * abs[i2, j] + ah[i2] * abs[i1, j];
                    float rb = bh[j1] * abs[i, j2] + bh[j2] * abs[i, j1];
                    if (Mathf.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > ra + rb) return false;
                }
            }
            return true;
        }

        static void Dispatch(Contact c)
        {
            int id = c.Trigger ? Messages.ON_TRIGGER_ENTER : Messages.ON_COLLISION_ENTER;
            Deliver(c.A, c.BodyA, id, c.Trigger ? (object)c.B : new Collision(c.B, c.BodyB));
            Deliver(c.B, c.BodyB, id, c.Trigger ? (object)c.A : new Collision(c.A, c.BodyA));
        }

        // To the scripts of the collider's object and of its attached Rigidbody's object.
        static void Deliver(Collider c, Rigidbody body, int id, object other)
        {
            if (c.m_destroyed) return;
            Send(c.gameObject, id, other);
            if (body != null && !body.m_destroyed && !ReferenceEquals(body.gameObject, c.gameObject)) Send(body.gameObject, id, other);
        }

        static void Send(GameObject go, int id, object other)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            foreach (Component comp in go.m_components.ToArray())
                if (!comp.m_destroyed) Messages.Send(comp, id, other);
        }
    }
}
