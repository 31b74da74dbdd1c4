// Part of the engine stand-in: what Unity's serializer does to scripts' fields — empty arrays, lists and
// [Serializable] objects on a new component, and the deep copy of Instantiate with references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Serializable objects nest at most this many levels here, fewer than the 10 Unity allows;
        /// deeper ones are left null by FillEmpty and shared by CopyValue instead of copied.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object); }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) yield return f;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Null serialized arrays, lists and [Serializable] objects become empty ones, as on a component Unity creates.</summary>
        internal static void FillEmpty(object target) { FillEmpty(target, 0); }

        static void FillEmpty(object target, int depth)
        {
            if (depth > MaxDepth || target.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in AllFields(target.GetType()).Where(IsSerialized))
            {
                var v = f.GetValue(target);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t) && depth < MaxDepth) v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(target, v);
                }
                if (IsSerializableClass(t)) FillEmpty(v, depth + 1);
            }
        }

        /// <summary>Copies the serialized fields (every field of an engine type) from one object to its copy.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in AllFields(from.GetType()))
                if (engine || IsSerialized(f))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0, engine));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || depth > MaxDepth) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1, engine), i);
                return copy;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1, engine));
                return list;
            }
            if (IsSerializableClass(t))
            {
                // The copy takes the value's runtime type, so a subclass stays a subclass; Unity
                // serializes by the field's declared type, and its clone would hold the base type.
                var copy = Activator.CreateInstance(t, true);
                foreach (var f in AllFields(t))
                    if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1, engine));
                return copy;
            }
            // Any other class in a serialized field, such as a Dictionary or a class without
            // [Serializable], comes back as the same object, so the clone shares it with the
            // original; Unity does not serialize such fields, and its clone keeps what its own
            // constructor set.
            return v;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var goCopy = (GameObject)Clone(comp.gameObject, position, rotation);
                int index = comp.gameObject.m_Components.IndexOf(comp);
                return goCopy.m_Components[index];
            }
            if (!(original is GameObject root))
            {
                var copy = original.ShallowCopy();
                copy.m_InstanceId = Object.NextId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject result = null;
            Engine.Build(() =>
            {
                result = CopyTree(root, null, map, pairs);
                foreach (var (from, to) in pairs)
                {
                    if (from is Transform) continue;
                    Serialization.CopyFields(from, to, map);
                    if (from is Behaviour bf) ((Behaviour)to).m_Enabled = bf.m_Enabled;
                }
                foreach (var (from, to) in pairs) to.EngineAfterClone(from);
                result.name = root.name + "(Clone)";
                if (position.HasValue) result.transform.position = position.Value;
                if (rotation.HasValue) result.transform.rotation = rotation.Value;
                foreach (var (from, to) in pairs) if (to is MonoBehaviour mb) Engine.Wake(mb);
            });
            return result;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            go.transform.RefreshActive();
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            pairs.Add((src.transform, go.transform));
            foreach (var child in src.transform.m_Children.ToList()) CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }
    }
}
