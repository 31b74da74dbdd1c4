/*
 * Wraps one world GameObject. Start disables the component, InitWorld and DestroyWorld activate
 * and deactivate the object, and CleanUp resets its rotation to identity. Each call does nothing
 * while the object is unassigned.
 */
using UnityEngine;

/*
 * Container for world & environment stuff.
 */
public class RunnerWorld : MonoBehaviour 
{
    public GameObject m_WorldObject;

    // Use this for initialization
    private void Start()
    {
        this.enabled = false;
    }

    public void InitWorld()
    {
        if (m_WorldObject != null)
        {
            m_WorldObject.SetActive(true);
        }
    }

    public void DestroyWorld()
    {
        if (m_WorldObject != null)
        {
            m_WorldObject.SetActive(false);
        }
    }

    public void CleanUp()
    {
        if (m_WorldObject != null)
        {
            m_WorldObject.transform.rotation = Quaternion.identity;
        }
    }
}
