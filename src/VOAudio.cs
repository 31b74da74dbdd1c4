/*
 * Loads and plays the main client's voice clip for a pending VO event. OnPrepare builds a
 * Resources path from a folder, the client's type prefix and the event key, extends the event
 * duration to cover the clip, and finds or adds an AudioSource on the client. OnPlay fires the
 * clip as a one-shot.
 */
using UnityEngine;

public class VOAudio : VOSystem
{
    public override int ExecutePriority
    {
        get
        {
            return 2;
        }
    }

    protected override EVOEventError OnPrepare()
    {
        if (!ClientManager.HasMainClient)
        {
            return EVOEventError.UNKNOWN;
        }

        Client client = ClientManager.MainClient;

        ClientGenerator.EClientType clientType = client.Definition.m_Type;
        string typeString = GetClientTypePrefix(clientType);

        // Keys starting with "SFX" load from the "SFX" folder; all others load from the selected
        // language's audio folder. Both then go through a type-prefix subfolder.
        string language = PendingData.AudioKey.StartsWith("SFX") ? "SFX" : LanguageSelector.GetAudioFolder();
        string audioKey = language + "/" + typeString + "/" +
            PendingData.AudioKey.Replace(m_kTypeKey, typeString);

        m_Clip = Resources.Load(audioKey, typeof(AudioClip)) as AudioClip;

        if (m_Clip == null)
        {
            Debug.LogWarning("Failed to find VO audio file with address '" + audioKey + "'");
            return EVOEventError.FAILED_TO_FIND;
        }

        // Keeps the longer of the event's duration and the clip length.
        PendingData.Duration = PendingData.Duration > m_Clip.length ? PendingData.Duration : m_Clip.length;
    
        // The speaker is resolved once and cached for later events.
        if ((m_Speaker == null))
        {
            m_Speaker = client.GetComponent<AudioSource>();

            if (m_Speaker == null)
            {
                m_Speaker = client.gameObject.AddComponent<AudioSource>();
            }
        }

        return EVOEventError.OK;
    }

    protected override void OnPlay()
    {
        m_Speaker.PlayOneShot(m_Clip, NGUITools.soundVolume);
    }

    protected override void ActiveUpdate()
    {

    }

    protected override void OnStop()
    {
        // Only releases the clip reference; it does not stop the AudioSource.
        m_Clip = null;
    }

    private AudioClip m_Clip;
    AudioSource m_Speaker;
}
