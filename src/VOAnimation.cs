/*
 * Plays the main client's talking animation for a pending VO event. OnPrepare resolves a clip name
 * for the client's breed: from a generic pool, or from the event's key with the type token
 * replaced, falling back to the Labrador clip when the breed's own is missing. It also stretches
 * the event duration to cover the clip. OnPlay crossfades to the clip, and OnStop fades it out and
 * disables it once the fade ends.
 */
using UnityEngine;

public class VOAnimation : VOSystem
{
    /// <summary>
    /// Priority value for this system; VOAudio uses 2.
    /// </summary>
    public override int ExecutePriority
    {
        get
        {
            return 3;
        }
    }

    protected override EVOEventError OnPrepare()
    {
        if (!ClientManager.HasMainClient)
        {
            return EVOEventError.UNKNOWN;
        }

        Client client = ClientManager.MainClient;
        m_FoundAnim = false;

        // "NONE" prepares successfully with m_FoundAnim false, so OnPlay and OnStop do nothing for
        // this event.
        if (PendingData.AnimationKey == NO_ANIMATION_KEY)
        {
            return EVOEventError.OK;
        }

        m_UsingGenericAnimation = PendingData.AnimationKey == GENERIC_ANIMATION_KEY;

        

        ClientGenerator.EClientType clientType = client.Definition.m_Type;
        string typeString = GetClientTypePrefix(clientType);
        string animName = string.Empty;
        if (m_UsingGenericAnimation)
        {        
            // The generic pool is a fixed list of names, and one is picked at random for each
            // event.
            animName = GENERIC_ANIMATION_NAMES[Random.Range(0, GENERIC_ANIMATION_NAMES.Length)];
        }
        else
        {
            animName = PendingData.AnimationKey.Replace(m_kTypeKey, typeString);
        }

        

        // The legacy Animation component is taken from the client's first child.
        m_ClientAnimation = client.gameObject.transform.GetChild(0).animation;
        if (m_ClientAnimation == null)
        {
            Debug.LogWarning("Could not find client's animations");
            return EVOEventError.FAILED_TO_FIND;
        }

        // A previous VO clip still enabled is stopped at once, and its pending fade-out callback
        // is cancelled so it cannot disable the new clip later.
        if (m_VOAnimName != string.Empty && m_ClientAnimation[m_VOAnimName] && m_ClientAnimation[m_VOAnimName].enabled)
        {
            this.CancelInvoke("OnFadeOutFinished");
            m_ClientAnimation[m_VOAnimName].weight = 0;
            m_ClientAnimation[m_VOAnimName].enabled = false;
        }
        
        // Labrador is the fallback set. A Labrador missing its own clip plays none.
        if (m_ClientAnimation[animName] == null)
        {
            // Only non-Labrador clients retry with the Labrador prefix; the fallback name is
            // lowercased before lookup.
            if (clientType != ClientGenerator.EClientType.Labrador)
            {
                animName = PendingData.AnimationKey.Replace(m_kTypeKey, GetClientTypePrefix(ClientGenerator.EClientType.Labrador));

                animName = animName.ToLower();
                if (m_ClientAnimation[animName] == null)
                {
                    m_FoundAnim = false;
                    Debug.LogWarning("Couldn't find VO anim named:" + animName);
                }
                else
                {
                    m_FoundAnim = true;
                    m_UsingDefaultData = true;
                }
            }
        }
        else
        {
            m_FoundAnim = true;
        }
        
        if(m_FoundAnim)
        {
            m_VOAnimName = animName;
            // Layer 4 lets the VO clip override lower-layer animations while it plays.
            m_ClientAnimation[m_VOAnimName].layer = 4;

            if (!m_UsingGenericAnimation) // Use parent VO duration data.
            {
                // The event lasts as long as the longer of its current duration and this clip; a
                // generic clip leaves the duration unchanged.
                PendingData.Duration = PendingData.Duration > m_ClientAnimation[m_VOAnimName].length ? PendingData.Duration : m_ClientAnimation[m_VOAnimName].length;
            }
        }
        
        return EVOEventError.OK;
    }

    protected override void OnPlay()
    {
        if (m_FoundAnim && m_ClientAnimation)
        {
            m_ClientAnimation.CrossFade(m_VOAnimName, m_CrossfadeDuration);
        }
    }

    protected override void ActiveUpdate()
    {
    }
     

    protected override void OnStop()
    {
        if (m_FoundAnim && m_ClientAnimation)
        {
            // Blends the clip's weight to zero over the crossfade time, then disables it once that
            // same delay has passed.
            m_ClientAnimation.Blend(m_VOAnimName, 0f, m_CrossfadeDuration);
            this.Invoke("OnFadeOutFinished", m_CrossfadeDuration);
        }
    }

    protected void OnFadeOutFinished()
    {
        m_ClientAnimation[m_VOAnimName].enabled = false;
    }

    private static readonly string[] GENERIC_ANIMATION_NAMES = new[]
    {
        "sp_lab_gen_speech_01",
        "sp_lab_gen_speech_03",
        "sp_lab_gen_speech_04",
        "sp_lab_gen_speech_05",
    };

    protected float m_CrossfadeDuration = 0.3f;

    protected Animation m_ClientAnimation;

    protected string m_VOAnimName;
    protected bool m_FoundAnim;
    protected bool m_UsingDefaultData;

    protected bool m_UsingGenericAnimation;
    private const string GENERIC_ANIMATION_KEY = "GENERIC";

    private const string NO_ANIMATION_KEY = "NONE";
}
