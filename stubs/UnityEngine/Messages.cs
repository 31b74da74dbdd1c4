// Part of the engine stand-in: finds and calls script methods by name, private ones too, as Unity's messages do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return s_Cache[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a method of that name on the component; returns its result, or null when there is none.</summary>
        internal static object Call(object target, string name, object value, bool startCoroutine)
        {
            TryCall(target, name, value, startCoroutine, out var result);
            return result;
        }

        internal static bool TryCall(object target, string name, object value, bool returnEnumerator, out object result)
        {
            result = null;
            MethodInfo one = null, none = null;
            foreach (var m in Methods(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) one = one ?? m;
            }
            MethodInfo chosen = value != null ? (one ?? none) : (none ?? one);
            if (chosen == null) return false;
            var args = chosen.GetParameters().Length == 1 ? new[] { value ?? Default(chosen.GetParameters()[0].ParameterType) } : new object[0];
            try { result = chosen.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            if (!returnEnumerator && result is IEnumerator routine && target is MonoBehaviour mb) { Coroutines.Start(mb, routine, name); result = null; }
            return true;
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        /// <summary>SendMessage to every component of an active object; true when one had the method.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed) any |= TryCall(c, name, value, false, out _);
            return any;
        }
    }
}
