// Stand-in for Unity's MonoBehaviour: the scripts' base, with Invoke and coroutines on scaled time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_On, m_Started;
        internal readonly List<Invoker> m_Invokes = new List<Invoker>();

        internal class Invoker { public string Name; public float Due; public float Rate; }

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { m_Invokes.Add(new Invoker { Name = methodName, Due = Time.time + time, Rate = -1f }); }
        /// <summary>
        /// Any repeatRate is stored here as given, however small; Unity's InvokeRepeating throws
        /// when the rate is too small.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { m_Invokes.Add(new Invoker { Name = methodName, Due = Time.time + time, Rate = repeatRate }); }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Name == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            // When no method has this name, this gives null and logs nothing; Unity's
            // StartCoroutine by name logs an error that the coroutine couldn't be started.
            var result = Messages.Call(this, methodName, value, true);
            return result is IEnumerator e ? Coroutines.Start(this, e, methodName) : null;
        }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
    }

    /// <summary>Stand-in for Unity's YieldInstruction, base of what a coroutine can wait on.</summary>
    public class YieldInstruction
    {
        internal virtual bool KeepWaiting { get { return false; } }
    }

    /// <summary>Stand-in for Unity's WaitForSeconds: waits on scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until = float.NaN;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
        /// <summary>
        /// The end time is fixed the first time it is checked and never reset, so yielding the same
        /// instance again later does not wait; Unity's WaitForSeconds waits its full time on each
        /// yield, even when one instance is reused.
        /// </summary>
        internal override bool KeepWaiting { get { if (float.IsNaN(m_Until)) m_Until = Time.time + m_Seconds; return Time.time < m_Until; } }
    }

    /// <summary>Stand-in for Unity's Coroutine: a running routine; yielding it waits for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal bool Done;
        internal override bool KeepWaiting { get { return !Done; } }
    }
}
