using UnityEngine;

public class SingletonClass<T> : MonoBehaviour where T : MonoBehaviour
{
    const string m_kSingletonGOName = "SingletonContainer";

    protected static T instance;
    protected static GameObject m_Container;

    public static T Instance
    {
        get
        {
            // Check whether we already have an instance
            if (instance == null)
            {
                // Check whether we have a container GameObject for this singleton already
                if (m_Container == null)
                {
                    // Reuses a container already in the scene so every singleton type shares one
                    // GameObject.
                    m_Container = GameObject.Find(m_kSingletonGOName);
                    if (m_Container == null) // We don't, so create one
                    {
                        m_Container = new GameObject(m_kSingletonGOName);
                        // HideAndDontSave keeps the container out of the hierarchy and the saved
                        // scene, and it survives scene loads.
                        m_Container.hideFlags = HideFlags.HideAndDontSave;
                    }
                }

                // Check whether the Singleton is attached
                instance = m_Container.GetComponentInChildren<T>();
                // Searches children too, so a component placed under the container is adopted
                // instead of duplicated.
                if (instance == null)
                {
                    // It's not, so attach it
                    instance = m_Container.AddComponent<T>();
                }
            }

            // Every type T gets its own static instance and container field; the container
            // object itself is found by name, so the types share it.
            return instance;
        }
    }
}
