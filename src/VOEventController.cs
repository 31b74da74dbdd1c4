using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays voice-over lines through the scene's VOSystems (dialogue, audio, animation), one line at a
/// time. Its members are static; a component of it is added to the VOEventContainer's object to
/// count the line down, play delayed events and report the end of lines.
/// </summary>
public class VOEventController : MonoBehaviour
{
    /// <summary>
    /// Callbacks get the line's data. Returning true removes the callback once it has run;
    /// returning false keeps it for the next line.
    /// </summary>
    public delegate bool VOEventCallback(C_VOEventData data);

    /// <summary>
    /// Called when a line ends, or is cut by an override or by disabling VO. Always from a later
    /// update, never from inside PlayEvent, so a caller can set it after PlayEvent returns OK.
    /// </summary>
    public static VOEventCallback OnFinish = null;

    /// <summary>
    /// Called as soon as a line starts playing, with its data (Duration already known).
    /// </summary>
    public static VOEventCallback OnPlayed = null;

    ////////////////////////////////

    /// <summary>
    /// Seconds left of the playing line; 0 when none plays. Right after PlayEvent returns OK it is
    /// the new line's Duration.
    /// </summary>
    public static float TimeRemaining
    {
        get { return m_PlayingData != null ? Mathf.Max(m_TimeRemaining, 0.0f) : 0.0f; }
    }

    //------------------------------

    public static bool IsPlaying
    {
        get { return m_PlayingData != null; }
    }

    ////////////////////////////////

    /// <summary>
    /// Prepares the event's line on every system in ExecutePriority order, then plays it on those
    /// that prepared OK. A line already playing, without bOverride, or any system reporting
    /// BLOCKED, gives BLOCKED and nothing plays; with bOverride the playing line is cut. Gives
    /// OK_DISABLED while VO is off or when every system is disabled, FAILED_TO_FIND for an unknown
    /// event, DATA_IS_NULL when the event has no such line, or the first system's error when none
    /// could play.
    /// </summary>
    public static EVOEventError PlayEvent(string uid, bool bOverride = false, int dataIdx = VOEventContainer.kNEXT_RANDOM_DATA)
    {
        if (!m_bVOEnabled)
        {
            return EVOEventError.OK_DISABLED;
        }

        if (!Collect() || string.IsNullOrEmpty(uid) || !m_Container.EventExists(uid))
        {
            Debug.LogWarning("VO event '" + uid + "' not found: skipped");
            return EVOEventError.FAILED_TO_FIND;
        }

        if (IsPlaying && !bOverride)
        {
            return EVOEventError.BLOCKED;
        }

        C_VOEventData data = m_Container.GetEventData(uid, dataIdx);
        if (data == null)
        {
            return EVOEventError.DATA_IS_NULL;
        }

        if (IsPlaying)
        {
            CutLine();
        }

        // The systems only lengthen Duration (to the clip or animation length), so it starts from
        // zero on every play.
        data.Duration = 0.0f;

        bool bBlocked = false;
        bool bAnyDisabled = false;
        EVOEventError firstError = EVOEventError.OK;
        List<VOSystem> prepared = new List<VOSystem>();

        foreach (VOSystem system in m_Systems)
        {
            if (system == null)
            {
                continue;
            }

            EVOEventError error = system.Prepare(data, bOverride);
            switch (error)
            {
            case EVOEventError.OK:
                prepared.Add(system);
                break;
            case EVOEventError.OK_DISABLED:
                bAnyDisabled = true;
                break;
            case EVOEventError.BLOCKED:
                bBlocked = true;
                break;
            default:
                if (firstError == EVOEventError.OK)
                {
                    firstError = error;
                }
                break;
            }
        }

        if (bBlocked)
        {
            return EVOEventError.BLOCKED;
        }

        if (prepared.Count == 0)
        {
            if (firstError != EVOEventError.OK)
            {
                return firstError;
            }
            return bAnyDisabled ? EVOEventError.OK_DISABLED : EVOEventError.UNKNOWN;
        }

        foreach (VOSystem system in prepared)
        {
            system.Play();
        }

        m_PlayingData = data;
        m_TimeRemaining = data.Duration;
        m_PlayFrame = Time.frameCount;

        data.RegisterUse();

        RunCallback(ref OnPlayed, OnPlayed, data);

        return EVOEventError.OK;
    }

    //------------------------------

    /// <summary>
    /// Picks one of the registered priorities at random, each as likely as its modified weight,
    /// and plays its event. FAILED_TO_FIND when no priority has any weight.
    /// </summary>
    public static EVOEventError PlayNextEvent(bool bOverride = false)
    {
        if (!m_bVOEnabled)
        {
            return EVOEventError.OK_DISABLED;
        }

        if (IsPlaying && !bOverride)
        {
            return EVOEventError.BLOCKED;
        }

        List<C_VOEventPriority> candidates = new List<C_VOEventPriority>();
        List<float> weights = new List<float>();
        float total = 0.0f;

        foreach (C_VOEventPriority priority in m_Priorities)
        {
            float weight = priority.ModifiedWeight;
            if (weight > 0.0f)
            {
                candidates.Add(priority);
                weights.Add(weight);
                total += weight;
            }
        }

        if (candidates.Count == 0)
        {
            return EVOEventError.FAILED_TO_FIND;
        }

        float pick = UnityEngine.Random.Range(0.0f, total);
        int chosen = candidates.Count - 1;
        for (int i = 0; i < candidates.Count; i++)
        {
            pick -= weights[i];
            if (pick < 0.0f)
            {
                chosen = i;
                break;
            }
        }

        return PlayEvent(candidates[chosen].m_UID, bOverride, VOEventContainer.kNEXT_RANDOM_DATA);
    }

    //------------------------------

    /// <summary>
    /// Plays the event once the delay (game time) has passed; QUEUED when accepted. What the play
    /// then returns is not reported.
    /// </summary>
    public static EVOEventError QueueEvent(string uid, float delay, bool bOverride = false)
    {
        if (!Collect() || string.IsNullOrEmpty(uid) || !m_Container.EventExists(uid))
        {
            Debug.LogWarning("VO event '" + uid + "' not found: skipped");
            return EVOEventError.FAILED_TO_FIND;
        }

        C_DelayedEvent delayed = new C_DelayedEvent();
        delayed.m_UID = uid;
        delayed.m_Delay = delay;
        delayed.m_bOverride = bOverride;
        m_Delayed.Add(delayed);

        return EVOEventError.QUEUED;
    }

    ////////////////////////////////

    public static void AddPriority(C_VOEventPriority priority)
    {
        if (priority != null && !m_Priorities.Contains(priority))
        {
            m_Priorities.Add(priority);
        }
    }

    //------------------------------

    public static void RemovePriority(C_VOEventPriority priority)
    {
        m_Priorities.Remove(priority);
    }

    ////////////////////////////////

    /// <summary>
    /// Turns all VO on or off. Turning it off cuts the playing line; events asked for meanwhile
    /// give OK_DISABLED.
    /// </summary>
    public static void EnableVO(bool enable)
    {
        m_bVOEnabled = enable;
        if (!enable && IsPlaying)
        {
            CutLine();
        }
    }

    //------------------------------

    /// <summary>
    /// Turns every system of type T on or off (e.g. VODialogue for subtitles). The choice is kept
    /// and applied to systems found later.
    /// </summary>
    public static void ToggleEnabledAll<T>(bool enable) where T : VOSystem
    {
        m_TypeEnabled[typeof(T)] = enable;

        foreach (VOSystem system in m_Systems)
        {
            if (system != null && system is T)
            {
                system.ToggleEnabled(enable);
            }
        }
    }

    ////////////////////////////////

    private class C_DelayedEvent
    {
        public string m_UID;
        public float m_Delay;
        public bool m_bOverride;
    }

    //------------------------------

    private class C_CutLine
    {
        public VOEventCallback m_Callback;
        public C_VOEventData m_Data;
    }

    ////////////////////////////////

    /// <summary>
    /// Finds the scene's container and VO systems, sorted by ExecutePriority, when the container is
    /// new or a system has gone. A new scene drops the old scene's line, its OnFinish and delayed
    /// events.
    /// </summary>
    private static bool Collect()
    {
        if (m_Container == null)
        {
            m_Container = UnityEngine.Object.FindObjectOfType(typeof(VOEventContainer)) as VOEventContainer;
            if (m_Container == null)
            {
                return false;
            }

            m_PlayingData = null;
            m_TimeRemaining = 0.0f;
            OnFinish = null;
            m_CutLines.Clear();
            m_Delayed.Clear();
            m_Systems.Clear();
        }

        if (m_Updater == null)
        {
            m_Updater = m_Container.GetComponent<VOEventController>();
            if (m_Updater == null)
            {
                m_Updater = m_Container.gameObject.AddComponent<VOEventController>();
            }
        }

        if (m_Systems.Count == 0 || m_Systems.Exists(s => s == null))
        {
            m_Systems.Clear();
            foreach (UnityEngine.Object obj in UnityEngine.Object.FindObjectsOfType(typeof(VOSystem)))
            {
                m_Systems.Add(obj as VOSystem);
            }
            m_Systems.Sort((a, b) => a.ExecutePriority.CompareTo(b.ExecutePriority));

            foreach (KeyValuePair<Type, bool> entry in m_TypeEnabled)
            {
                foreach (VOSystem system in m_Systems)
                {
                    if (entry.Key.IsInstanceOfType(system))
                    {
                        system.ToggleEnabled(entry.Value);
                    }
                }
            }
        }

        return true;
    }

    //------------------------------

    /// <summary>
    /// Stops the playing line at once; its OnFinish is taken now, so a callback set for the next
    /// line is not given this one, and is run on the next update.
    /// </summary>
    private static void CutLine()
    {
        StopSystems();

        C_CutLine cut = new C_CutLine();
        cut.m_Callback = OnFinish;
        cut.m_Data = m_PlayingData;
        m_CutLines.Add(cut);

        OnFinish = null;
        m_PlayingData = null;
        m_TimeRemaining = 0.0f;
    }

    //------------------------------

    private static void StopSystems()
    {
        foreach (VOSystem system in m_Systems)
        {
            if (system != null)
            {
                system.Stop();
            }
        }
    }

    //------------------------------

    /// <summary>
    /// Runs the callback and removes it from the slot when it asks to be removed and is still the
    /// one there.
    /// </summary>
    private static void RunCallback(ref VOEventCallback slot, VOEventCallback callback, C_VOEventData data)
    {
        if (callback == null)
        {
            return;
        }

        if (callback(data) && slot == callback)
        {
            slot = null;
        }
    }

    ////////////////////////////////

    private void Awake()
    {
        if (m_Updater == null)
        {
            m_Updater = this;
        }
    }

    //------------------------------

    private void Update()
    {
        if (m_Updater != this)
        {
            return;
        }

        // Cut lines first: a callback that asks to stay goes back in the empty slot.
        if (m_CutLines.Count > 0)
        {
            List<C_CutLine> cutLines = new List<C_CutLine>(m_CutLines);
            m_CutLines.Clear();
            foreach (C_CutLine cut in cutLines)
            {
                if (cut.m_Callback != null && !cut.m_Callback(cut.m_Data) && OnFinish == null)
                {
                    OnFinish = cut.m_Callback;
                }
            }
        }

        // The line's first frame is not counted, as the systems start counting on the next.
        if (m_PlayingData != null && Time.frameCount != m_PlayFrame)
        {
            m_TimeRemaining -= Time.deltaTime;
            if (m_TimeRemaining <= 0.0f)
            {
                C_VOEventData data = m_PlayingData;
                StopSystems();
                m_PlayingData = null;
                m_TimeRemaining = 0.0f;
                RunCallback(ref OnFinish, OnFinish, data);
            }
        }

        if (m_Delayed.Count > 0)
        {
            List<C_DelayedEvent> due = new List<C_DelayedEvent>();
            foreach (C_DelayedEvent delayed in m_Delayed)
            {
                delayed.m_Delay -= Time.deltaTime;
                if (delayed.m_Delay <= 0.0f)
                {
                    due.Add(delayed);
                }
            }

            foreach (C_DelayedEvent delayed in due)
            {
                m_Delayed.Remove(delayed);
                PlayEvent(delayed.m_UID, delayed.m_bOverride, VOEventContainer.kNEXT_RANDOM_DATA);
            }
        }
    }

    //------------------------------

    private void OnDestroy()
    {
        if (m_Updater == this)
        {
            m_Updater = null;
        }
    }

    ////////////////////////////////

    private static VOEventContainer m_Container = null;
    private static VOEventController m_Updater = null;
    private static List<VOSystem> m_Systems = new List<VOSystem>();
    private static Dictionary<Type, bool> m_TypeEnabled = new Dictionary<Type, bool>();
    private static List<C_VOEventPriority> m_Priorities = new List<C_VOEventPriority>();
    private static List<C_DelayedEvent> m_Delayed = new List<C_DelayedEvent>();
    private static List<C_CutLine> m_CutLines = new List<C_CutLine>();

    private static bool m_bVOEnabled = true;
    private static C_VOEventData m_PlayingData = null;
    private static float m_TimeRemaining = 0.0f;
    private static int m_PlayFrame = -1;
}
