// Part of the engine stand-in: runs the scripts' lifecycle messages (Awake, OnEnable, OnDisable), Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        /// <summary>Brings a script's Awake / OnEnable / OnDisable up to its object's active state and its enabled flag.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null) return;
            if (Engine.s_Deferring > 0) { Engine.Wake(mb); return; }
            var go = mb.m_GameObject;
            if (go.activeInHierarchy && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake", null, false);
            }
            bool on = go.activeInHierarchy && mb.m_Enabled && !mb.m_Destroyed;
            if (on && !mb.m_On) { mb.m_On = true; Messages.Call(mb, "OnEnable", null, false); }
            else if (!on && mb.m_On)
            {
                mb.m_On = false;
                Messages.Call(mb, "OnDisable", null, false);
            }
            if (!go.activeInHierarchy) Coroutines.Stop(mb, c => true);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Clear() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Running.Where(c => c.Owner == (object)owner && which(c)).ToList()) { c.Done = true; s_Running.Remove(c); }
        }

        /// <summary>Resumes every routine whose wait is over; called once a frame after Update.</summary>
        internal static void Tick()
        {
            foreach (var c in s_Running.ToList())
            {
                if (c.Done) continue;
                if (c.Owner.m_Destroyed || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; s_Running.Remove(c); continue; }
                if (StillWaiting(c.Waiting)) continue;
                Step(c);
            }
        }

        static bool StillWaiting(object w) { return w is YieldInstruction y && y.KeepWaiting; }

        static void Step(Coroutine c)
        {
            while (c.Stack.Count > 0 && !c.Done)
            {
                var top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.Stack.Clear(); break; }
                if (!more) { c.Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.Waiting = y;
                if (y is WaitForSeconds w) w.m_Until = float.NaN;
                return;
            }
            c.Done = true;
            s_Running.Remove(c);
        }
    }
}
