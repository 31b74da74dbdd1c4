/*
 * Places one collectable on the runner track and plays its pickup effects. Reset reuses or
 * rebuilds a visual instance from a prefab, reads that instance's RunnerCollectableSettings, and
 * parents it to this object with random offsets. The game then calls Move each frame, and Collect
 * or Kill to end it. The settings, particles and renderers are cached in Reset, so Reset must run
 * before Collect or Kill.
 */
using UnityEngine;

public class RunnerCollectable : DodgeAndCollectCollectable
{
    /// <summary>
    /// Set from outside before Reset, which compares it with m_PrevCollectableType to decide
    /// whether the cached instance still fits.
    /// </summary>
    [HideInInspector]
    public RunnerMain.eCollectableType m_CollectableType;

    public GameObject m_CollectableInstance;

    protected RunnerCollectableSettings m_CollectableSettings;
    protected MeshRenderer[] m_MeshRenderers;

    protected RunnerMain.eCollectableType m_PrevCollectableType;

    /// <summary>
    /// Marks the collectable alive and uncollected, then rebuilds and places its visual child.
    /// inCollectablePositionX shifts the child sideways inside this object, while inStartPosition
    /// is this object's own local position.
    /// </summary>
    public void Reset (Vector3 inStartPosition, Vector3 inStartRotation, Vector3 inStartScale, int inLaneIndex, float inCreationAngle, GameObject inCollectablePrefab, float inCollectablePositionX)
    {
        m_IsAlive = true;
        m_IsCollected = false;

        // The instance is kept across Resets and rebuilt only when the type changed since the last
        // Reset; a previous type of None never forces a rebuild.
        if (m_CollectableInstance==null)
        {
            m_CollectableInstance = Instantiate(inCollectablePrefab, Vector3.zero, Quaternion.identity) as GameObject; 
        }
        else
        {
            if (m_PrevCollectableType != RunnerMain.eCollectableType.None && m_PrevCollectableType!=m_CollectableType)             
            {
                // Destroy Instance
                Destroy(m_CollectableInstance);
                // Cleared so the particle lookup below runs again on the new instance instead of
                // keeping a reference into the destroyed one.
                m_Particles = null;
                
                // Create New instance
                m_CollectableInstance = Instantiate(inCollectablePrefab, Vector3.zero, Quaternion.identity) as GameObject; 
            }
        }

        Transform instanceTransform = m_CollectableInstance.transform;

        // Init Settings
        m_CollectableSettings = m_CollectableInstance.GetComponent<RunnerCollectableSettings>();
        if (m_CollectableSettings==null)
        {
            Debug.LogWarning(this + " could not find RunnerCollectableSettings Component!");
        }

        m_OnCollectedScore = m_CollectableSettings.m_OnCollectedScore;

        // Init Particles
        if (m_CollectableSettings.m_OnCollectedShowParticles && m_Particles==null)
        {
            m_Particles = m_CollectableInstance.GetComponentInChildren<ParticleSystem>();
            if (m_Particles==null)
            {
                Debug.LogWarning(this + " could not find ParticleSystem Component!");
            }
            else
            {
                m_Particles.transform.localPosition = instanceTransform.localPosition;
            }
        }

        // Init Mesh
        m_MeshRenderers = m_CollectableInstance.GetComponentsInChildren<MeshRenderer>();
        if (m_MeshRenderers==null)
        {
            Debug.LogWarning(this + " could not find any MeshRenderer Component!");
        }
        else
        {
            for (int i=0; i<m_MeshRenderers.Length; ++i)
            {
                m_MeshRenderers[i].enabled = true;
            }
        }

        instanceTransform.parent = m_Transform;
        // Offset is the prefab's own local position, plus the lane x offset, plus a RandomV3 value
        // built from the position variation. Rotation and scale below follow the same
        // prefab-plus-variation pattern, and scale also passes the uniform flag.
        instanceTransform.localPosition = inCollectablePrefab.transform.localPosition + 
                                          new Vector3(inCollectablePositionX, 0f, 0f) +
                                          LucidStaticUtils.RandomV3(m_CollectableSettings.m_PositionVariation, false, false);

        instanceTransform.localEulerAngles = inCollectablePrefab.transform.localEulerAngles +
                                             LucidStaticUtils.RandomV3(m_CollectableSettings.m_RotationVariation, false, false);

        instanceTransform.localScale = inCollectablePrefab.transform.localScale +
                                       LucidStaticUtils.RandomV3(m_CollectableSettings.m_ScaleVariation, m_CollectableSettings.m_UniformScaleVariation, false);

            // bump up in case of high reward ..
            if (m_CollectableType == RunnerMain.eCollectableType.HighReward)
            {
                // Only this object's start height is raised: with the default 3, a start y of 0
                // becomes 3.
                inStartPosition.y += m_CollectableSettings.m_HighRewardHeight;
            }

        m_Transform.localPosition = inStartPosition;
        m_LaneIndex = inLaneIndex;
        // Rotation is rebuilt from identity so no angle from an earlier use carries over. Move
        // later turns it back the other way: created at 30 degrees with speed 10, it reaches 0
        // after 3 seconds.
        m_Transform.rotation = Quaternion.identity;
        m_Transform.Rotate(Vector3.up, -inCreationAngle);

        m_PrevCollectableType = m_CollectableType;
    }


    public override void Move (float inSpeed)
    {
        // Turns about the local up axis at inSpeed degrees per second; because the instance is an
        // offset child, this carries it along an arc around this object's origin.
        m_Transform.Rotate(Vector3.up, inSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Mesh hiding is left to the settings; the particle burst uses the configured count, and the
    /// sound uses the settings' volume and pitch.
    /// </summary>
    public override void Collect ()
    {
        m_IsCollected = true;

        if (m_CollectableSettings.m_OnCollectedHideMesh && m_MeshRenderers.Length>0)
        {  
            for (int i = 0; i < m_MeshRenderers.Length; ++i)
            {
                m_MeshRenderers[i].enabled = false;
            }
        }

        if (m_CollectableSettings.m_OnCollectedShowParticles && m_Particles!=null)
        {
            m_Particles.Play();
            m_Particles.Emit(m_CollectableSettings.m_OnCollectedParticleCount);
        }

		// Sound 
		NGUITools.PlaySound (m_CollectableSettings.m_OnCollectedAudioClip, m_CollectableSettings.m_Volume, m_CollectableSettings.m_Pitch);
    }

    /// <summary>
    /// Meshes are hidden only if the item was never collected, so a collected item whose settings
    /// keep its mesh stays visible; particles are stopped whenever they were enabled and found.
    /// </summary>
    public override void Kill ()
    {
        m_IsAlive = false;

        if (!m_IsCollected && m_MeshRenderers.Length>0)
        {  
            for (int i=0; i<m_MeshRenderers.Length; ++i)
            {
                m_MeshRenderers[i].enabled = false;
            }
        }

        if (m_CollectableSettings.m_OnCollectedShowParticles && m_Particles!=null)
        {
            m_Particles.Stop();
        }
    }

    /// <summary>
    /// Returns what the last Reset read; this is null before the first Reset.
    /// </summary>
    public RunnerCollectableSettings GetSettings ()
    {
        return m_CollectableSettings;
    }
}
