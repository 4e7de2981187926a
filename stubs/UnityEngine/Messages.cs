// Stand-in for Unity's engine (script messages): finds Awake, Start, Update and the other messages on a
// MonoBehaviour's type by reflection, whatever their access, cached per type, and calls them; an
// exception in a message is logged and the frame goes on, as in Unity. Reset is never a message. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        internal const int AWAKE = 0, ON_ENABLE = 1, START = 2, UPDATE = 3, LATE_UPDATE = 4, FIXED_UPDATE = 5,
            ON_DISABLE = 6, ON_DESTROY = 7, ON_TRIGGER_ENTER = 8, ON_COLLISION_ENTER = 9, ON_PRE_RENDER = 10, ON_RENDER_IMAGE = 11;
        static readonly string[] NAMES = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate",
            "OnDisable", "OnDestroy", "OnTriggerEnter", "OnCollisionEnter", "OnPreRender", "OnRenderImage" };
        static readonly Type[][] ARGS = { null, null, null, null, null, null, null, null,
            new[] { typeof(Collider) }, new[] { typeof(Collision) }, null, new[] { typeof(RenderTexture), typeof(RenderTexture) } };
        const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<string, MethodInfo> s_named = new Dictionary<string, MethodInfo>();

        readonly MethodInfo[] m_methods = new MethodInfo[NAMES.Length];
        readonly bool[] m_withArgs = new bool[NAMES.Length];
        internal readonly bool NeedsFrame;

        Messages(Type type)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type)) return;
            for (int id = 0; id < NAMES.Length; id++)
            {
                MethodInfo m = Find(type, NAMES[id], ARGS[id]);
                m_methods[id] = m;
                m_withArgs[id] = m != null && m.GetParameters().Length > 0;
            }
            NeedsFrame = m_methods[START] != null || m_methods[UPDATE] != null || m_methods[LATE_UPDATE] != null || m_methods[FIXED_UPDATE] != null;
        }

        internal static Messages For(Type type)
        {
            Messages m;
            if (!s_cache.TryGetValue(type, out m)) s_cache[type] = m = new Messages(type);
            return m;
        }

        internal bool Has(int id) { return m_methods[id] != null; }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(FLAGS))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (args != null && ps.Length == args.Length)
                    {
                        bool match = true;
                        for (int i = 0; i < ps.Length; i++) match &= ps[i].ParameterType == args[i];
                        if (match) return m;
                    }
                }
            }
            return null;
        }

        /// <summary>The method SendMessage reaches: by name, any access, none or one parameter.</summary>
        internal static MethodInfo Named(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo found;
            if (s_named.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(FLAGS))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
            s_named[key] = found;
            return found;
        }

        /// <summary>Sends message id to a script if its type defines it; Start returning IEnumerator runs as a coroutine.</summary>
        internal static void Send(Component c, int id, params object[] args)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            Messages table = mb.m_messages ?? (mb.m_messages = For(c.GetType()));
            MethodInfo m = table.m_methods[id];
            if (m == null) return;
            object result = Call(m, c, table.m_withArgs[id] ? args : null);
            IEnumerator routine = result as IEnumerator;
            // Only Start has its returned IEnumerator run as a coroutine here. Unity also runs
            // OnTriggerEnter and OnCollisionEnter as coroutines when they return one, while this
            // stub drops those enumerators.
            if (id == START && routine != null) mb.StartCoroutine(routine);
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return null;
            }
        }
    }
}
