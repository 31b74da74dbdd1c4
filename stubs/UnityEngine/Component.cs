// Stand-in for Unity's Component: the object it sits on, its transform, lookups and messages, Unity 4's shorthand properties.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds the GameObject it belongs to in m_GameObject, which GameObject's constructor sets for
    /// the Transform and Engine.AddComponent sets for every other component, and forwards each
    /// lookup, message and shorthand property to that object. The internal members are the engine's
    /// hooks: Engine.Step calls EngineUpdate on each live component once a frame, and IsLive gates
    /// those calls and the per-pass script messages.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
        public override string name { get { return m_GameObject == null ? base.name : m_GameObject.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { m_GameObject.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, value, options); }

        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Animation animation { get { return m_GameObject.animation; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
        public ParticleSystem particleSystem { get { return m_GameObject.particleSystem; } }

        /// <summary>Engine hook: once a frame after LateUpdate, for components on active objects (Behaviours when enabled).</summary>
        internal virtual void EngineUpdate() { }

        /// <summary>Engine hook: on each copy Instantiate makes, after its serialized fields are copied.</summary>
        internal virtual void EngineAfterClone(Component source) { }

        /// <summary>Whether the engine counts this component as on: its object active (and, for a Behaviour, enabled).</summary>
        internal virtual bool IsLive { get { return !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
