// Stand-in for the Unity engine: the serializer's rules (which fields are serialized, their defaults) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Nested serializable objects stop at this depth, unlike Unity's serializer, whose depth
        /// limit is 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Instance fields that are public or [SerializeField], not [NonSerialized]/readonly/const, of a serializable type.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializable(f.FieldType, true)) list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSystemType(Type t) { return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")); }
        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>A [Serializable] class or struct of the game or engine (not a UnityEngine.Object, not a BCL type).</summary>
        static bool IsSerializableComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)) return false;
            // Abstract and interface types are never serializable here, so fields of those types
            // are skipped even with [SerializeReference], unlike Unity, which serializes such
            // fields by reference.
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType || IsSystemType(t)) return false;
            if (t.IsValueType && IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            return IsSerializableComposite(t);
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- defaults (what Unity's serializer gives a fresh component) ----
        internal static void ApplyDefaults(object obj) { ApplyDefaults(obj, 0, new List<Type> { obj.GetType() }); }

        static void ApplyDefaults(object obj, int depth, List<Type> path)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                object nv = Default(v, f.FieldType, depth, path);
                if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType && nv != null && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(obj, nv);
            }
        }

        static object Default(object v, Type t, int depth, List<Type> path)
        {
            if (t == typeof(string)) return v ?? "";
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var a = (Array)v ?? Array.CreateInstance(et, 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(Default(a.GetValue(i), et, depth + 1, path), i);
                return a;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                var l = (IList)v ?? (IList)Activator.CreateInstance(t);
                for (int i = 0; i < l.Count; i++) l[i] = Default(l[i], et, depth + 1, path);
                return l;
            }
            if (IsSerializableComposite(t) && !(t.IsValueType && IsEngineType(t)))
            {
                if (depth >= MaxDepth || path.Contains(t)) return v;   // depth-limited, no cycles of types
                if (v == null) v = New(t);
                path.Add(t);
                ApplyDefaults(v, depth + 1, path);
                path.RemoveAt(path.Count - 1);
                return v;
            }
            return v;
        }

        // ---- copy (Instantiate) ----
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return v;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var a = (Array)v;
                Array c = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
                return c;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                var l = (IList)v;
                var c = (IList)Activator.CreateInstance(t);
                foreach (object e in l) c.Add(Copy(e, et, map, depth + 1));
                return c;
            }
            if (v is Events.UnityEventBase ev) return ev.Clone();
            if (t.IsValueType && IsEngineType(t)) return v;
            if (depth >= MaxDepth) return null;
            object copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || !original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)srcRoot == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, asset, new Dictionary<Object, Object>(), 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root;
            Lifecycle.Suspended++;
            try
            {
                root = CloneTree(srcRoot, map, pairs);
                foreach (var p in pairs) Serialization.CopyFields(p.src, p.dst, map, 0);
                root.name = srcRoot.name + "(Clone)";
                Transform rt = root.m_Transform, st = srcRoot.m_Transform;
                if (parent != null)
                {
                    Lifecycle.SetSceneRecursive(root, parent.m_GameObject.m_SceneId);
                    rt.m_Parent = parent;
                    parent.m_Children.Add(rt);
                    if (hasPose) { rt.position = position; rt.rotation = rotation; }
                }
                else
                {
                    Lifecycle.SetSceneRecursive(root, Lifecycle.ActiveSceneId);
                    if (hasPose) { rt.m_LocalPosition = position; rt.m_LocalRotation = rotation; }
                    else if (st.m_Parent != null) { rt.m_LocalPosition = st.position; rt.m_LocalRotation = st.rotation; }
                }
            }
            finally { Lifecycle.Suspended--; }
            Lifecycle.SyncTree(root);
            return original is Component ? map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.m_SceneId) { layer = src.layer, tag = src.tag };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            RectTransform st = src.m_Transform, dt = go.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            dt.m_SizeDelta = st.m_SizeDelta;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_IsDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
