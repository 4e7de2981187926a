// Stand-in for Unity's engine (Object.Instantiate and prefab saving): copies a GameObject hierarchy,
// making each component new and copying its serialized fields (public or [SerializeField], not
// [NonSerialized] or readonly); arrays, lists and [Serializable] classes are copied deep, references to
// objects inside the copied hierarchy are remapped to the copies and all others are kept. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        enum Kind { Plain, Ref, Deep }

        sealed class FieldPlan
        {
            public FieldInfo Field;
            public Kind Kind;
        }

        const int MAX_DEPTH = 10;
        static readonly Dictionary<Type, FieldPlan[]> s_plans = new Dictionary<Type, FieldPlan[]>();

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component component = original as Component;
            GameObject go = component != null ? component.gameObject : original as GameObject;
            if (go != null)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject clone = Copy(go, false, map);
                clone.name = go.name + "(Clone)";
                EngineHost.AddHierarchy(clone);
                return component != null ? map[component] : clone;
            }
            Material material = original as Material;
            if (material != null) return new Material(material) { name = material.name + "(Clone)" };
            // Only GameObjects, their components and materials can be copied here; any other
            // Object type, such as a ScriptableObject or a mesh, throws an ArgumentException,
            // whereas Unity's Object.Instantiate copies those types too.
            throw new ArgumentException("Instantiate of a " + original.GetType().Name + " is not supported by the stand-in.");
        }

        /// <summary>A copy held out of the scene (a prefab asset): not registered, so no Awake, Update or Find.</summary>
        internal static GameObject CopyAsAsset(GameObject go, string name)
        {
            GameObject asset = Copy(go, true, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            asset.name = name;
            return asset;
        }

        static GameObject Copy(GameObject root, bool asset, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CopyObject(root, null, asset, map, pairs);
            // The root copy stands where the original stands in the world, with no parent.
            Transform src = root.transform, dst = clone.transform;
            dst.m_localPosition = src.position;
            dst.m_localRotation = src.rotation;
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
            return clone;
        }

        static GameObject CopyObject(GameObject src, Transform parent, bool asset, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, asset);
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.m_activeSelf = src.m_activeSelf;
            Transform st = src.transform, dt = dst.transform;
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            if (parent != null) dt.Attach(parent);
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_gameObject = dst;
                dst.m_components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            for (int i = 0; i < st.childCount; i++) CopyObject(st.GetChild(i).gameObject, dt, asset, map, pairs);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldPlan plan in Plan(src.GetType()))
            {
                object value = plan.Field.GetValue(src);
                if (plan.Kind == Kind.Ref) value = Remap(value as Object, map);
                else if (plan.Kind == Kind.Deep) value = CloneValue(value, map, depth + 1);
                plan.Field.SetValue(dst, value);
            }
        }

        static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object copy;
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out copy) ? copy : o;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object) return Remap((Object)value, map);
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (t.IsArray)
            {
                var a = (Array)value;
                if (t.GetElementType().IsPrimitive) return a.Clone();
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (value is IList && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)value) r.Add(CloneValue(x, map, depth));
                return r;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return value;
            if (depth > MAX_DEPTH) return t.IsValueType ? value : null;
            ConstructorInfo ctor = t.IsValueType ? null : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, copy, map, depth);
            return copy;
        }

        static FieldPlan[] Plan(Type type)
        {
            FieldPlan[] plans;
            if (s_plans.TryGetValue(type, out plans)) return plans;
            var list = new List<FieldPlan>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    #pragma warning disable SYSLIB0050 // [NonSerialized] is how the scripts mark fields Unity does not serialize
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
#pragma warning restore SYSLIB0050
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Kind? kind = KindOf(f.FieldType, true);
                    if (kind != null) list.Add(new FieldPlan { Field = f, Kind = kind.Value });
                }
            }
            plans = list.ToArray();
            s_plans[type] = plans;
            return plans;
        }

        static Kind? KindOf(Type t, bool allowCollections)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return Kind.Plain;
            if (typeof(Object).IsAssignableFrom(t)) return Kind.Ref;
            if (allowCollections && t.IsArray && t.GetArrayRank() == 1)
                return KindOf(t.GetElementType(), false) != null ? Kind.Deep : (Kind?)null;
            if (allowCollections && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return KindOf(t.GetGenericArguments()[0], false) != null ? Kind.Deep : (Kind?)null;
            if (t.IsValueType && t.Namespace == "UnityEngine") return Kind.Plain;
            bool own = t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
            if (own && !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false))
                return Kind.Deep;
            return null;
        }
    }
}
