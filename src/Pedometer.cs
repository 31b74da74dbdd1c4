using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Counts steps from the accelerometer while running, and from a native Android step counter while
/// the app is paused. Each step is sent to this GameObject as an "OnStep" message.
/// </summary>
public class Pedometer : MonoBehaviour
{
    // Routinely use constants so I don't mistype something :S
    private const string    mkPedometerBridgeAddress = "com.pspets.unityandriodpedometer.PedometerBridge";
    private const int       m_MaxSampleCount = 8;

    static private bool     mbContextInstalled = false;

    static void InstallContext()
    {
        // No need to install more than once...
        if (!mbContextInstalled)
        {
            // Retried on every call until it reports success, then never again.
            mbContextInstalled = LucidStaticUtils.InstallContextToBridge(mkPedometerBridgeAddress);
        }        
    }
    
    // Do something to arm the pedometer (start recording data)
    static void SetNativePedometerActive(bool value)
    {
        InstallContext();
        // The bridge context has to be installed before the Java class is used.
        AndroidJavaClass lJClass = new AndroidJavaClass(mkPedometerBridgeAddress);  
		if (lJClass == null)
        {
            Debug.LogError("Failed to create an AndroidJavaClass with address: " + mkPedometerBridgeAddress);
            return;
        }   
        lJClass.CallStatic("SetNativePedometerActive", value);
    }
    
    // Use this routine to read out the amount of steps since you set it to active  or you told it to reset it    
    static int GetNativePedometerSteps(bool bReset)
    {                
        InstallContext();
        AndroidJavaClass lJClass = new AndroidJavaClass(mkPedometerBridgeAddress);  
        if (lJClass == null)
        {
            Debug.LogError("Failed to create an AndroidJavaClass with address: " + mkPedometerBridgeAddress);
            return -1;
        }   
        // Returns -1 when the class can't be created, and RegisterSteps ignores anything below 1.
        return lJClass.CallStatic<int>("GetNativePedometerSteps", bReset);
    }

    #region Variables

    /// <summary>
    /// Direction of the smoothed sample total between frames, not of a single reading.
    /// </summary>
    public enum E_StepType
    {
        Down = 0, // Units are being recorded going down
        Up, // Units are being recorded going up
        None, // Nothing has been recorded
    }

    /// <summary>
    /// My first list of attempted functionality, frankly mainly for debugging.
    /// I can add a record to this list anytime I like to be averaged out over time.
    /// </summary>
    private List<float> m_Samples = new List<float>();

    public AudioClip[]  m_StepSounds;           // The sounds to play, randomly selected
    public KeyCode      m_DebugKey = KeyCode.Space; // The key to press to record a step (cross platform, simple)
    public bool         m_RunInBackground = true; // Whether or not to continue to record steps while in the background, or the window is not in focus
    public float        m_StepVolume = 1;       // The actual volume of the step

    public bool         m_DebugPause = false;           // Whether or not I can press the pause button on the phone to pause the pedometer (debug)

    private int         m_PrevStepSoundIdx = -1;        // So we don't dual play 2 sounds in a row
    private float       m_SampleTotal = 0;              // The current step sample total, the movement of the sensor(s)
    private bool        m_PrevDebugPause = false;       // Keep track of the last debug pause to be able to know if pause, or un-pause has been called

    #region Android Step Variables
    
    // Adjust this number to configure how sensitive the algorithm is
    public float    m_AndroidStepThreshold = 0.0001f; // Basically, how long you want to sample, over how far you need to go down in order for that single up/down movement to count as a step
	/// <summary>
	/// The iOS and other-platform thresholds are never read; StepThreashold always returns the
	/// Android value.
	/// </summary>
	public float    m_iosStepThreshold     = 0.001f;
	public float    m_OtherStepThreshold   = 0.001f;
    
    private float       m_PrevSampleTotal = 0;          // The total amount of movement recorded the previous frame
    private float       m_LowerBoundTotal = float.MaxValue;         // The minimum amount along the way so far
    private float       m_UpperBoundTotal = float.MinValue;         // The maximum amount along the way so far

    private E_StepType  m_PrevStepType = E_StepType.None;

    private float       mCalibrationSpeed = 1.5f;
    // Adjust these two values to make them go more towards the middle of the range over time

    private float   m_LowerBoundCalibrationSpeed = 1.0f;
    private float   m_UpperBoundCalibrationSpeed = 1.0f;

    /// <summary>
    /// These floors stop the bounds drifting inward forever; the upper one can't fall below 0.5 and
    /// the lower one is clamped the same way at 0.3.
    /// </summary>
    private float   m_UpperBoundCalibrationLimit = 0.5f; // In general, since we sample 8 times, a full step is considered when the poll goes up or down 0.4(ish) on average
    private float   m_LowerBoundCalibrationLimit = 0.3f;
    
    #endregion
    
    #endregion

    void Update()
    {
        // The debug key counts as a step on every platform.
        if (MovementIsStep() || Input.GetKeyDown(m_DebugKey))
        {
            RegisterSteps(1);
        }

        // Simulate the application pausing/resuming while debugging
        if (m_DebugPause && !m_PrevDebugPause)
        {
            OnApplicationPause(true);
        }
        else if (!m_DebugPause && m_PrevDebugPause)
        {
            OnApplicationPause(false);
        }
        m_PrevDebugPause = m_DebugPause;
    }

    public void OnEnable()
    {
        ResetValues();
    }

    /// <summary>
    /// Only while enabled and set to run in the background. On pause the native counter is armed;
    /// on resume it is read and reset, then turned off.
    /// </summary>
    public void OnApplicationPause(bool bDidPause)
    {
        if (!enabled || !m_RunInBackground)
        {
            return;
        }

        // Coming back, pick up whatever the native pedometer recorded while we were away
        if (!bDidPause)
        {
            // Read before the native counter is turned off, and reset so the same steps aren't
            // counted twice.
            int lSteps = GetNativePedometerSteps(true);
            RegisterSteps(lSteps);
        }

        SetNativePedometerActive(bDidPause);
    }

    private void RegisterSteps(int steps)
    {
        if (steps < 1)
        {
            return;
        }

        // A native count of 30 goes out as one message of 30 but plays only one step sound.
        SendMessage("OnStep", steps);
        PlayRandomStepSound();
    }

    private void PlayRandomStepSound()
    {
        if (m_StepSounds.Length == 0)
        {
            return;
        }

        int soundIdx = 0;
        if (m_StepSounds.Length > 1)
        {
            // Skip over the previously played sound
            soundIdx = UnityEngine.Random.Range(0, m_StepSounds.Length - (m_PrevStepSoundIdx > -1 ? 1 : 0));
            if (m_PrevStepSoundIdx > -1 && soundIdx >= m_PrevStepSoundIdx)
            {
                soundIdx++;
            }
            m_PrevStepSoundIdx = soundIdx;
        }

        AudioClip stepSound = m_StepSounds[soundIdx];
        NGUITools.PlaySound(stepSound, m_StepVolume);
    }

    private float StepThreashold
    {
        get { return m_AndroidStepThreshold; }
    }

    private bool MovementIsStep()
    {
        bool isStep = false;

        Vector3 acceleration = Input.acceleration;
        // Magnitude of the acceleration, so the phone's orientation doesn't matter.
        float magnitude = Mathf.Sqrt(acceleration.x * acceleration.x + acceleration.y * acceleration.y + acceleration.z * acceleration.z);
        m_Samples.Add(magnitude);
        m_SampleTotal += magnitude;
        // A sliding window of at most m_MaxSampleCount readings, with a running total kept in step
        // with it.
        if (m_Samples.Count >= m_MaxSampleCount)
        {
            m_SampleTotal -= m_Samples[0];
            m_Samples.RemoveAt(0);
        }

        // Scaled by the window size, because the total grows with the sample count.
        float threshold = StepThreashold * m_Samples.Count;
        E_StepType stepType = E_StepType.None;
        if (m_SampleTotal > m_PrevSampleTotal + threshold)
        {
            stepType = E_StepType.Up;
            // A new peak resets the bound and makes that peak its decay speed; otherwise the bound
            // decays toward the limit.
            if (m_PrevSampleTotal > m_UpperBoundTotal)
            {
                m_UpperBoundTotal = m_PrevSampleTotal;
                m_UpperBoundCalibrationSpeed = m_UpperBoundTotal;
            }
            else
            {
                m_UpperBoundTotal = Mathf.Max(m_UpperBoundCalibrationLimit, m_UpperBoundTotal - m_UpperBoundCalibrationSpeed * Time.deltaTime * mCalibrationSpeed);
            }
        }
        else if (m_SampleTotal < m_PrevSampleTotal - threshold)
        {
            stepType = E_StepType.Down;
            if (m_PrevSampleTotal < m_LowerBoundTotal)
            {
                m_LowerBoundTotal = m_PrevSampleTotal;
                m_LowerBoundCalibrationSpeed = m_LowerBoundTotal;
            }
            else
            {
                m_LowerBoundTotal = Mathf.Max(m_LowerBoundCalibrationLimit, m_LowerBoundTotal + m_LowerBoundCalibrationSpeed * Time.deltaTime * mCalibrationSpeed);
            }
        }
        else
        {
            // A frame inside the dead band leaves the previous type and total unchanged, so small
            // movement can't build up.
            return false;
        }

        // A step is counted when going up through the middle of the recorded range
        if (m_PrevStepType == E_StepType.Up)
        {
            float middle = (m_LowerBoundTotal + m_UpperBoundTotal) * 0.5f;
            if (m_UpperBoundTotal > m_LowerBoundTotal && m_SampleTotal > middle && m_PrevSampleTotal < middle)
            {
                isStep = true;
            }
        }

        m_PrevStepType = stepType;
        m_PrevSampleTotal = m_SampleTotal;

        if (isStep)
        {
            // After each step all state is cleared, so bounds are learned fresh for the next step.
            ResetValues();
        }
        return isStep;
    }

    private void ResetValues()
    {
        m_PrevSampleTotal = m_SampleTotal = 0;
        m_Samples.Clear();
        // Same sentinels as the initial values, so the first real sample replaces them.
        m_UpperBoundTotal = int.MinValue;
        m_LowerBoundTotal = int.MaxValue;
        m_PrevStepType = E_StepType.None;
    }

    public void DoDebugStep()
    {
        RegisterSteps(1);
    }

    #region GraphDrawer
    public class GraphDrawer
    {
        private const float m_SecondsBetweenHighestValueUpdate = 2.0f;

        private int     m_MaxValues;
        private Rect    m_Rect;
        private Color   m_Color;
        
        private List<float> m_Values = new List<float>();

        private LineRenderer m_Renderer;

        private float m_HighestValue;            // How high the graph is going, in order to decide the screen height scopr e for this graph
        private bool m_RequiresHighestValueUpdate = false;
        private float m_TimeSinceLastHighestValueUpdate = 0f;

        private bool m_Enabled = true;

        public GraphDrawer(int maxValues, float x, float y, float width, float height, Color color)
        {
            m_MaxValues = maxValues;
            m_Rect = new Rect(x, y, width, height);
            m_Color = color;
        }

        public void AddValue(float v)
        {
            m_Values.Add(v);
            float abs = Mathf.Abs(v);
            if (abs > m_HighestValue)
            {
                m_HighestValue = abs;
            }      

            // After trimming, the cached maximum may be stale; it is recomputed in Update at most
            // every 2 seconds.
            if (m_Values.Count > m_MaxValues)
            {
                m_RequiresHighestValueUpdate = true;
                m_Values.RemoveAt(0);
            }
        }

        public bool enabled
        {
            get {return m_Enabled;}
            set 
            {
                m_Enabled = value;
                if (!m_Enabled && m_Renderer != null)
                {
                    m_Renderer.SetVertexCount(0);
                }
            }
        }

        private float FindHighestAbsValue()
        {
            float outHighest = 0;
            foreach (float v in m_Values)
            {
                float abs = Mathf.Abs(v);
                if (outHighest < abs)
                {
                    outHighest = abs;
                }
            }
            return outHighest;
        }

        public void Update()
        {
            if (!m_Enabled || m_Values == null || m_Values.Count < 2)
            {
                return;
            }

            m_TimeSinceLastHighestValueUpdate += Time.deltaTime;
            if (m_RequiresHighestValueUpdate && m_TimeSinceLastHighestValueUpdate > m_SecondsBetweenHighestValueUpdate)
            {
                m_TimeSinceLastHighestValueUpdate = 0;
                m_HighestValue = FindHighestAbsValue();
            }

            if (m_Renderer == null)
            {
                var newGo = new GameObject();
                newGo.name = "GraphDrawer";
                m_Renderer = newGo.AddComponent<LineRenderer>();
                m_Renderer.useWorldSpace = true;
                m_Renderer.SetWidth(0.001f, 0.001f);
                m_Renderer.material = Resources.Load("GraphMat", typeof(Material)) as Material;
                m_Renderer.material.color = m_Color;
            }
            
            m_Renderer.SetVertexCount(m_Values.Count);
            // Set where to place the graph;
            float clipDistance = (Camera.main.nearClipPlane + 0.01f);
            float widthPerValue = m_Rect.width / m_Values.Count;
            // Half the height, because values are drawn above and below the centre line.
            float heightPerValue = (m_Rect.height * 0.5f) / m_HighestValue; // 0.5f cause we want to go +/- so only half the actual value
            float screenY = Screen.height - m_Rect.y - m_Rect.height * 0.5f;
            // Draw each line;
            for (int i = 0; i < m_Values.Count; i++)
            {
                Vector3 drawPos = new Vector3(m_Rect.x + i * widthPerValue
                                             , screenY + heightPerValue * m_Values[i]
                                             , clipDistance // I want it to be slightly under the near clip plane in order to not cull the line, sweet hack
                                             );
                drawPos = Camera.main.ScreenToWorldPoint(drawPos);
                m_Renderer.SetPosition(i, drawPos);
            }
        }
    }
#endregion
}
