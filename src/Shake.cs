/*
 * Adds curve-driven positional jitter to an object through its TransformOffset. The Play overloads
 * queue shake infos, and Start queues a default one; Play sets a playing flag and whether the
 * default is included. Each Update samples every included info at one shared timer, blends the
 * samples into this frame's positional offset and then advances the timer. Finished one-shot infos
 * are dropped, and once every included info has finished the shake stops and the timer returns to
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shake : MonoBehaviour
{
    [System.Serializable]
    public class C_ShakeInfo
    {
        public bool m_Looping;
        public AnimationCurve m_XCurve = AnimationCurve.Linear(0, 0, 1, 0);
        public AnimationCurve m_YCurve = AnimationCurve.Linear(0, 0, 1, 0);
        public AnimationCurve m_ZCurve = AnimationCurve.Linear(0, 0, 1, 0);
        [HideInInspector]
        public bool m_RemoveAfterPlay = true;
    }

    public bool m_PlayOnStart;
    public bool m_PlayOnEnable;
    public bool m_ResetOnEnable;

    public C_ShakeInfo m_DefaultShake = new C_ShakeInfo();
    private List<C_ShakeInfo> m_Infos = new List<C_ShakeInfo>();

    private bool m_bPlaying;
    private float m_PlayTimer;

    private TransformOffset m_TransOffset;

    private bool m_bStarted;

    private bool m_bPlayDefault;

    /// <summary>
    /// Only plays a Shake already on the object, with its default, and unlike the overloads below
    /// it adds no component.
    /// </summary>
    public static void Play(GameObject go)
    {
        if (go == null)
            return;

        Shake shake = go.GetComponent<Shake>();

        if (shake != null)
            shake.Play(true);
    }

    public static void Play(GameObject go, C_ShakeInfo info, bool bIncludeDefault = false)
    {
        if (go == null)
            return;

        Shake shake = go.GetComponent<Shake>();

        if (shake == null)
            shake = go.AddComponent<Shake>();

        shake.Play(info, bIncludeDefault);
    }

    public static void Play(GameObject go, C_ShakeInfo[] info, bool bIncludeDefault = false)
    {
        if (go == null)
            return;

        Shake shake = go.GetComponent<Shake>();

        if (shake == null)
            shake = go.AddComponent<Shake>();

        shake.Play(info, bIncludeDefault);
    }

    public void Play(C_ShakeInfo info, bool bIncludeDefault = false)
    {
        if (info == null)
            return;

        // The info is sampled at the shared timer, so one added mid-shake starts partway into its
        // curves.
        m_Infos.Add(info);
        Play(bIncludeDefault);
    }

    public void Play(C_ShakeInfo[] info, bool bIncludeDefault = false)
    {
        if (info == null)
            return;

        m_Infos.AddRange(info);
        Play(bIncludeDefault);
    }

    public void Play(bool bIncludeDefault = false)
    {
        m_bPlaying = true;
        // Each call replaces the flag, so a later call without it leaves the default out.
        m_bPlayDefault = bIncludeDefault;
    }

    public void Pause()
    {
        m_bPlaying = false;
    }

    public void Reset()
    {
        m_PlayTimer = 0;
    }

    public void Stop()
    {
        Pause();
        Reset();
    }

    void Start()
    {
        if (m_bStarted)
            return;

        // The default stays queued after it finishes, so every later Play can reuse it.
        m_DefaultShake.m_RemoveAfterPlay = false;
        m_Infos.Add(m_DefaultShake);

        if (m_PlayOnStart)
            Play(true);

        m_TransOffset = TransformOffset.GetComponentFrom(gameObject);

        m_bStarted = true;
    }

    void OnEnable()
    {
        // OnEnable can run before Start, and the flag in Start keeps it to one run.
        if (!m_bStarted)
            Start();

        if (m_ResetOnEnable)
            Reset();

        if (m_PlayOnEnable)
            Play(true);
    }

    void Update()
    {
        if (m_TransOffset == null || !enabled || !m_bPlaying)
            return;

        m_TransOffset.AddPositionalOffset(GetShake());
        // Advanced after sampling, so the first frame of a shake samples time zero.
        m_PlayTimer += Time.deltaTime;
    }

    private Vector3 GetShake(bool bRemoveFinishedInfos = true)
    {
        Vector3 result = Vector3.zero;
        float time = 0;
        // Removal waits until after the loop so indexes don't shift during iteration.
        List<C_ShakeInfo> infosToRemove = new List<C_ShakeInfo>();
        bool bFirst = true;
        Vector3 curveOffset = Vector3.zero;
        int numInfosDone = 0;
        int numInfosPlayed = 0;

        for (int j = 0; j < m_Infos.Count; j++)
        {
            C_ShakeInfo info = m_Infos[j];

            if (!m_bPlayDefault && info == m_DefaultShake)
                continue;

            numInfosPlayed++;

            // The longest curve sets the length, and each curve needs at least one key; e.g.
            // curves ending at 0.5, 1 and 0.8 give 1.
            float totalTime = Mathf.Max(info.m_XCurve[info.m_XCurve.length - 1].time, info.m_YCurve[info.m_YCurve.length - 1].time, info.m_ZCurve[info.m_ZCurve.length - 1].time);

            time = m_PlayTimer;

            if (info.m_Looping)
            {
                // E.g. a timer of 2.3 with length 1 samples time 0.3.
                if (time > totalTime)
                    time %= totalTime;
            }
            else
            {
                if (time > totalTime)
                {
                    if (info.m_RemoveAfterPlay)
                        infosToRemove.Add(info);

                    numInfosDone++;
                    continue;
                }
            }

            curveOffset.x = info.m_XCurve.Evaluate(time);
            curveOffset.y = info.m_YCurve.Evaluate(time);
            curveOffset.z = info.m_ZCurve.Evaluate(time);

            // Each sample is averaged with the running result, so later infos weigh more: samples
            // A, B and C give A/4 + B/4 + C/2.
            result = bFirst ? curveOffset : Vector3.Lerp(result, curveOffset, 0.5f);
            bFirst = false;
        }

        if (bRemoveFinishedInfos)
        {
            foreach (C_ShakeInfo info in infosToRemove)
                m_Infos.Remove(info);
        }

        // Stops once every info played this frame has finished, or none was played.
        if (numInfosDone == numInfosPlayed)
            Stop();

        return result;
    }
}
