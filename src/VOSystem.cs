/*
 * Base class for a voice-over output channel driven through Prepare, Play and Stop. Prepare stores
 * the pending variant and lets the subclass get ready. Play moves that variant to PlayingData,
 * sets ActiveTime from its Duration and enables the component, and Update counts the time down and
 * calls Stop when it reaches zero. The Unity enabled flag tracks whether something is playing,
 * while m_bEnabled is a separate switch, set by ToggleEnabled, that makes Prepare and Play do
 * nothing.
 */
using UnityEngine;

public abstract class VOSystem : MonoBehaviour
{
    public const string m_kTypeKey = "<Type>";

    ////////////////////////////////

    public abstract int ExecutePriority
    {
        get;
    }

    ////////////////////////////////

    protected abstract EVOEventError OnPrepare();

    protected abstract void OnPlay();

    protected abstract void ActiveUpdate();

    protected abstract void OnStop();

    ////////////////////////////////

    protected C_VOEventData PendingData
    {
        get;
        private set;
    }

    //------------------------------

    protected C_VOEventData PlayingData
    {
        get;
        private set;
    }

    //------------------------------

    protected float ActiveTime
    {
        get;
        private set;
    }

    //------------------------------

    public bool IsPlaying
    {
        get { return ActiveTime > 0.0f; }
    }

    ////////////////////////////////

    private void Start()
    {
        // Starts disabled so that Update runs only after Play.
        enabled = false;
    }

    ////////////////////////////////

    public EVOEventError Prepare(C_VOEventData data, bool bOverride)
    {
        if(!m_bEnabled)
        {
            return EVOEventError.OK_DISABLED;
        }

        if(data == null)
        {
            return EVOEventError.DATA_IS_NULL;
        }

        // PendingData is stored even when the result is BLOCKED.
        PendingData = data;

        if(bOverride)
        {
            Stop();
        }

        if(IsPlaying)
        {
            return EVOEventError.BLOCKED;
        }

        return OnPrepare();
    }

    //------------------------------

    public void Play()
    {
        if(!m_bEnabled || IsPlaying)
        {
            return;
        }

        // Play needs an earlier successful Prepare, because PendingData is read here.
        PlayingData = PendingData;
        PendingData = null;

        // A Duration of 0 leaves IsPlaying false, and the next Update stops the channel again.
        ActiveTime = PlayingData.Duration;
        enabled = true;
        OnPlay();
    }

    //------------------------------

    public void Stop()
    {
        // Stop acts only while the component is enabled, so calling Stop on an idle channel skips
        // OnStop.
        if(enabled)
        {
            PlayingData = null;
            ActiveTime = 0.0f;
            enabled = false;
            OnStop();
        }
    }

    ////////////////////////////////

    private void Update()
    {
        if(ActiveTime > 0.0f)
        {
            ActiveTime -= Time.deltaTime;
            ActiveUpdate();
        }
        else
        {
            Stop();
        }
    }

    ////////////////////////////////

    protected string GetClientTypePrefix(ClientGenerator.EClientType type)
    {
        switch(type)
        {
        case ClientGenerator.EClientType.Collie:
            return "Col";
        case ClientGenerator.EClientType.Dalmatian:
            return "Dal";
        case ClientGenerator.EClientType.Husky:
            return "Hus";
        case ClientGenerator.EClientType.Labrador:
            return "Lab";
        default:
            break;
        }

        return "<error>";
    }
    
    public void ToggleEnabled(bool enable)
    {
        m_bEnabled = enable;
        if(!m_bEnabled && IsPlaying)
        {
            Stop();
        }
    }
    
    protected bool m_bEnabled = true;
}
