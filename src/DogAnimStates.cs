/*
 * Drives a character's legacy Unity Animation component through named animation states.
 * AnimStateMachine sets up the clips of every AnimState in its Start and enters the default state.
 * It then switches states by name, either at once (the old state exits, the new one enters at full
 * weight) or by a blend that Update runs over the target's m_StateBlendInTime. Each active
 * AnimState picks an entry of m_Data in its subclass's ChooseAnimData, which only sets a pending
 * index. The base FixedUpdate then starts that clip, feeds root motion to DogAIController, fires
 * sound events by normalized time and, at each clip end, calls OnAnimClipAtEnd, which reports
 * through the machine to its DogAIController. AnimStateByParam instead weights two adjacent clips
 * directly from a parameter value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

#region Child Anim States ---
// ## AnimStateNormal ##
public class AnimStateNormal : AnimState
{
    /// <summary>
    /// Plays the entry at m_CurrentAnimDataIndex again. Nothing in this class advances the index,
    /// so the entry changes only through NextAnimDataIndex or SetActiveAnimData.
    /// </summary>
    public override void ChooseAnimData()
    {
        base.ChooseAnimData();

        CustomLog.LogAnim("Normal state choosing data: always uses index m_CurrentAnimDataIndex", null);
        // At the reset index -1 (a state just entered) the first entry is used.
        if(m_CurrentAnimDataIndex < m_Data.Count)
        {
            // With an empty m_Data, index -1 passes the test and SetActiveAnimData(0) is then
            // ignored, because 0 is not below a count of 0.
            SetActiveAnimData(Mathf.Max(m_CurrentAnimDataIndex, 0));
        }
        else if(m_Data.Count > 1)
        {
            // Only warns with two or more entries; an out-of-range index with one entry passes
            // silently.
            Debug.LogWarning("AnimStateNormal's m_CurrentAnimDataIndex was larger than the amount of data!");
        }
    }
}
// ## AnimStatePlayOnce ##
public class AnimStatePlayOnce : AnimState
{
    /// <summary>
    /// Each call moves one entry forward and stays on the last. After an exit resets the index to
    /// -1, entering with 3 entries picks 0. The next pick is 1, and after 2 nothing changes. This
    /// class never sets m_RequiresChoosing, so picks come from WakeUp or from other callers.
    /// </summary>
    public override void ChooseAnimData()
    {
        base.ChooseAnimData();

        CustomLog.LogAnim("AnimStatePlayOnce state choosing data", null);
        if(m_Data.Count == 1)
        {
            SetActiveAnimData(0);
        }
        else if(m_Data.Count > 1)
        {
            // m_CurrentAnimDataIndex changes only when SetNextAnim starts the clip, so two calls
            // before the next FixedUpdate both pick the same following entry.
            if(m_CurrentAnimDataIndex + 1 < m_Data.Count)
            {
                SetActiveAnimData(m_CurrentAnimDataIndex + 1);
            }
        }
        else
        {
            Debug.LogWarning("AnimStatePlayOnce doesn't know what to do");
        }
    }
}
// ## AnimStateRandom ##
public class AnimStateRandom : AnimState
{
    /// <summary>
    /// Holds each entry index repeated m_RandomChanceMultiplier times, so a uniform pick from the
    /// table is a weighted pick. Example: multipliers 1 and 3 give [0,1,1,1], and entry 1 is chosen
    /// 3 times in 4.
    /// </summary>
    private int[] m_RandomTable;
    private int m_RandomTableSize = 0;

    /// <summary>
    /// Built once, from m_Data as it stands in Awake. An entry with multiplier 0 never appears in
    /// the table, and if all multipliers are 0 the size stays 0 and RandomizeIndex only warns.
    /// </summary>
    private void Awake()
    {
        // With no data the table stays null; RandomizeIndex checks the size of 0 before it indexes
        // the table.
        if(m_Data.Count == 0)
        {
            Debug.LogWarning("No data given in AnimStateRandom!");
            return;
        }

        for(int i = 0; i < m_Data.Count; ++i)
        {
            m_RandomTableSize += m_Data[i].m_RandomChanceMultiplier;
        }

        m_RandomTable = new int[m_RandomTableSize];
        int tableIter = 0;
        for(int i = 0; i < m_Data.Count; ++i)
        {
            for(int m = 0; m < m_Data[i].m_RandomChanceMultiplier; ++m)
            {
                m_RandomTable[tableIter] = i;
                tableIter++;
            }
        }
    }

    public override void ChooseAnimData()
    {
        base.ChooseAnimData();

        CustomLog.LogAnim("Random state choosing data", null);

        // A new roll is made on every choose call, including the one from WakeUp when the state is
        // entered.
        RandomizeIndex();
    }

    private void RandomizeIndex()
    {
        if(m_RandomTableSize == 0)
        {
            Debug.LogWarning("m_RandomTableSize was 0 for AnimStateRandom:" + m_StateName + ", thus can't pick anim to play.");
            return;
        }

        // The integer overload of Random.Range excludes the upper bound, so the result is a valid
        // table slot from 0 to size-1.
        int rndIndex = Random.Range(0, m_RandomTableSize);
        // If the roll repeats the pending index, SetActiveAnimData changes nothing and SetNextAnim
        // does not restart the clip.
        SetActiveAnimData(m_RandomTable[rndIndex]);
        CustomLog.LogAnim("Randomized index to:" + rndIndex + "->" + m_RandomTable[rndIndex], null);
    }

    /// <summary>
    /// Flags a re-roll at every clip end; the base FixedUpdate performs it on the next tick only
    /// when there are at least two entries.
    /// </summary>
    public override void OnAnimClipAtEnd()
    {
        base.OnAnimClipAtEnd();
        m_RequiresChoosing = true;
    }
}
// ## AnimStateSequence ##
public class AnimStateSequence : AnimState
{
    public bool m_LoopLastAnim = true;

    /// <summary>
    /// Picks the current entry, or the first after an exit has reset the index to -1. Moving
    /// forward happens only in OnAnimClipAtEnd.
    /// </summary>
    public override void ChooseAnimData()
    {
        base.ChooseAnimData();

        CustomLog.LogAnim("AnimStateSequence state choosing data", null);
        if(m_Data.Count == 1)
        {
            SetActiveAnimData(0);
        }
        else if(m_CurrentAnimDataIndex < m_Data.Count)
        {
            SetActiveAnimData(Mathf.Max(m_CurrentAnimDataIndex, 0));
        }
    }

    public override void OnAnimClipAtEnd()
    {
        base.OnAnimClipAtEnd();

        // Advances at each clip end and holds on the last entry. With 3 entries at index 2, 3 < 3
        // fails, so entry 2 keeps playing.
        if(m_CurrentAnimDataIndex+1 < m_Data.Count)
        {
            SetActiveAnimData(m_CurrentAnimDataIndex+1);
        }
    }
}
#endregion Child Anim States ---

// ## AnimStateByParam ##
public class AnimStateByParam : AnimState
{
    /// <summary>
    /// The machine copies these into its own list in Start, so SetParamValue reaches them by name.
    /// FixedUpdate reads only the first one.
    /// </summary>
    public List<AnimParam> m_AnimParams = new List<AnimParam>();
    protected float m_Value = 0f;

    /// <summary>
    /// A and B are the two adjacent m_Data entries being mixed; the two percentages sum to 1.
    /// </summary>
    protected int m_AnimClipAIndex = 0;
    protected float m_AnimClipAPct = 0;
    protected int m_AnimClipBIndex = 0;
    protected float m_AnimClipBPct = 0;

    protected AnimParam m_AnimParamInUse;

    /// <summary>
    /// Calls the base Start, so enabling and waking happen first. Then each parameter gets its
    /// range and the value step between neighbouring clips. Example: min 0, max 10 and 3 clips give
    /// a range of 10 and a split of 5.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if(m_AnimParams.Count == 0)
        {
            Debug.LogWarning(this + " has no AnimParams assigned!");
            return;
        }

        foreach(AnimParam par in m_AnimParams)
        {
            par.m_FloatRange = par.m_ParamFloatMax - par.m_ParamFloatMin;
            par.m_SplitSize = par.m_FloatRange / (m_AnimClipCount - 1);
        }
        m_AnimParamInUse = m_AnimParams[0];
    }

    public override void FixedUpdate()
    {
        // A change of the first parameter's value is what triggers a new mix.
        float paramVal = m_AnimParams[0].m_ParamFloat;
        if(m_Value != paramVal)
        {
            m_Value = paramVal;
            m_RequiresChoosing = true;
        }

        // Does not call the base FixedUpdate, so SetNextAnim, root motion, sound events and
        // clip-end handling never run for this state; clip weights come only from ChooseAnimData.
        if(m_RequiresChoosing)
        {
            if(m_Data.Count > 1)
            {
                ChooseAnimData();
            }
            else if(m_Data.Count==1)
            {
                // No choosing needed
            }
            else
            {
                Debug.LogWarning(this + " has no AnimData objects in its m_Data!");
            }
        }
    }

    /// <summary>
    /// Does not call the base ChooseAnimData, so the empty-data warning and the clearing of
    /// m_RequiresChoosing do not happen here.
    /// </summary>
    public override void ChooseAnimData()
    {
        // Works out to (value - min) / split, which is a position in clip units. Example: min 0,
        // split 5 and value 7 give 1.4, so A is 1 and B is 2.
        float calculatedIndex = ((m_Value - m_AnimParamInUse.m_ParamFloatMin) / m_AnimParamInUse.m_FloatRange)
                                   / m_AnimParamInUse.m_SplitSize * m_AnimParamInUse.m_FloatRange;

        m_AnimClipAIndex = Mathf.FloorToInt(calculatedIndex);
        m_AnimClipBIndex = m_AnimClipAIndex + 1;

        // This is the fractional part of the position. For A of 1 or more, A <= x < A+1 <= 2A, so
        // x % A equals x - A. Example: 1.4 % 1 = 0.4, giving A 0.6 and B 0.4.
        float animClipBPct = m_AnimClipAIndex == 0 ? calculatedIndex : calculatedIndex % m_AnimClipAIndex;

        m_AnimClipAPct = 1-animClipBPct;
        m_AnimClipBPct = animClipBPct;

        // At the top of the range (value equal to max) B would fall one past the last clip, so
        // both indices shift down one and the pair becomes the last two clips, the last at full.
        if(m_AnimClipBIndex >= m_AnimClipCount)
        {
            // Example: value 10 with 3 clips gives position 2, so A is 2 and B is 3. Both shift
            // down to 1 and 2, with weights 0 and 1.
            m_AnimClipAIndex--;
            m_AnimClipBIndex--;
            m_AnimClipAPct = 0f;
            m_AnimClipBPct = 1f;
        }

        string currentClipA = m_Data[m_AnimClipAIndex].m_AnimClip.name;
        string currentClipB = m_Data[m_AnimClipBIndex].m_AnimClip.name;

        // Mutes every other clip of this state so only the pair contributes. Names are compared,
        // so an entry that shares a clip with A or B is left untouched.
        for(int i = 0; i < m_AnimClipCount; ++i)
        {
            string otherClip = m_Data[i].m_AnimClip.name;
            if(otherClip != currentClipA && otherClip != currentClipB)
            {
                m_Anim[otherClip].enabled = false;
                m_Anim[otherClip].weight = 0f;
            }
        }

        m_Anim[currentClipA].wrapMode = UnityEngine.WrapMode.Loop;
        m_Anim[currentClipB].wrapMode = UnityEngine.WrapMode.Loop;

        // Scaling by m_StateBlendWeight makes the pair follow the state's share during a machine
        // blend, as of the time the pair is chosen.
        m_Anim[currentClipA].weight = m_AnimClipAPct * m_StateBlendWeight;
        m_Anim[currentClipB].weight = m_AnimClipBPct * m_StateBlendWeight;

        m_Anim[currentClipA].enabled = true;
        m_Anim[currentClipB].enabled = true;
    }

    /// <summary>
    /// Only the pair gets the new speed; other clips of the state keep their previous speed.
    /// </summary>
    public override void SetAnimSpeed(float inSpeed)
    {
        m_Anim[m_Data[m_AnimClipAIndex].m_AnimClip.name].speed = inSpeed;
        m_Anim[m_Data[m_AnimClipBIndex].m_AnimClip.name].speed = inSpeed;
    }
}

#region Disabled AnimState ---
// ## AnimStateDisabled ##
public class AnimStateDisabled : AnimState
{
    /// <summary>
    /// Unlike the base, entering neither wakes the state nor chooses data. m_Anim stays unassigned
    /// and no clip is played.
    /// </summary>
    public override void OnStateEnter(AnimState inPreviousState)
    {
        CustomLog.LogAnim("OnStateEnter of AnimState: " + m_StateName + " from previous state:" + (inPreviousState? inPreviousState.m_StateName : string.Empty), null);

        m_IsActive = true;
    }
    /// <summary>
    /// Unlike the base, exiting neither stops clips nor puts the state to sleep.
    /// </summary>
    public override void OnStateExit(AnimState inNextState)
    {
        CustomLog.LogAnim("OnStateExit of AnimState: " + m_StateName, null);

        m_IsActive = false;
    }
}
#endregion Disabled AnimState ---

// ## AnimStateMachine ##
public class AnimStateMachine : MonoBehaviour
{
    /// <summary>
    /// SwitchToState looks states up here by m_StateName, and the first match wins.
    /// </summary>
    public List<AnimState> m_AnimStates = new List<AnimState>();
    /// <summary>
    /// Entered by EnableMachine(true); m_DefaultAnimState is the one entered in Start.
    /// </summary>
    public AnimState m_IdleState;
    public AnimState m_DefaultAnimState;

    public enum eStateMachineType
    {
        Body,
        Face
    }
    /// <summary>
    /// Face puts this machine's clips on layer 2 and Body on layer 0, so the two machines can drive
    /// one Animation independently.
    /// </summary>
    public eStateMachineType m_StateMachineType = eStateMachineType.Body;

    /// <summary>
    /// During a blend m_CurrentState fades out while m_BlendToState fades in. m_StateBlendLerpValue
    /// runs from 0 to 1 and is the target's share.
    /// </summary>
    private AnimState m_CurrentState;
    private AnimState m_BlendToState;
    private bool m_IsStateBlending;
    private float m_StateBlendLerpValue;

    public bool SoundEventsEnabled  {get; set;}
    public AnimState CurrentState   { get{return m_CurrentState;}   }
    public AnimState NextState      { get{return m_CurrentState; }  }
    public bool IsStateBlending     {get{return m_IsStateBlending;}}

    private DogAIController m_DC;

    /// <summary>
    /// A flat copy of every AnimStateByParam's parameters, filled in Start and searched by name.
    /// </summary>
    private List<AnimParam> m_AnimParams = new List<AnimParam>();

    /// <summary>
    /// Must be called before any state reports a clip end, because OnStateAnimClipAtEnd forwards to
    /// m_DC.
    /// </summary>
    public void InitStateMachine(DogAIController inDC)
    {
        m_DC = inDC;
    }

    private void Start()
    {
        if(!enabled)
        {
            return;
        }

        // Without a default state the machine disables itself, and SwitchToState then ignores
        // every request.
        if(m_DefaultAnimState == null)
        {
            Debug.LogWarning("No DefaultState given to AnimStateMachine of type "+m_StateMachineType+"; Animations are NOT enabled!");
            enabled = false;
            return;
        }

        for(int i = 0; i < m_AnimStates.Count; ++i)
        {
            AnimState state = m_AnimStates[i];
            // Initialize snapshots each state's clip count, which its exit and speed loops rely
            // on.
            state.Initialize(this);

            if(state is AnimStateByParam)
            {
                AnimStateByParam paramState = (state as AnimStateByParam);
                foreach(AnimParam par in paramState.m_AnimParams)
                {
                    m_AnimParams.Add(par);
                }
            }

            foreach(AnimData d in state.m_Data)
            {
                if(d.m_AnimClip == null)
                    continue;

                // Indexing an Animation with a name it lacks gives null, which tests false here.
                if(animation[d.m_AnimClip.name])
                {
                    animation[d.m_AnimClip.name].blendMode = (d.m_IsAdditive) ? AnimationBlendMode.Additive : AnimationBlendMode.Blend;
                    animation[d.m_AnimClip.name].layer = (m_StateMachineType == eStateMachineType.Face) ? 2 : 0;
                }
                else
                {
                    Debug.LogWarning("Couldn't find animation with name:" + d.m_AnimClip.name);
                }

                if(d.m_UsesRootMotion)
                {
                    // AddMixingTransform with recursive true restricts the clip to the first
                    // child's first child and the transforms below it.
                    Transform t = this.transform.GetChild(0).GetChild(0);
                    animation[d.m_AnimClip.name].AddMixingTransform(t,true);
                }
            }
        }

        // Enters the default only if no state is current yet, so a state entered before Start runs
        // is kept.
        if(m_CurrentState == null)
        {
            SetAnimState(m_DefaultAnimState);
        }
    }

    private void Update()
    {
        if(!m_IsStateBlending)
            return;
        
        // Example: a 0.5 s blend at 60 fps adds about 0.033 per frame and completes after about 30
        // frames. A blend time of 0 gives an infinite step and completes on the first frame.
        m_StateBlendLerpValue += Time.deltaTime / (m_BlendToState.m_StateBlendInTime);

        if (m_StateBlendLerpValue >= 1.0f)
        {
            // The old state exits before the new one takes its full weight; m_CurrentState is
            // reassigned only after both callbacks so each receives the other.
            m_CurrentState.OnStateBlendOutFinished(m_BlendToState);
            m_BlendToState.OnStateBlendInFinished(m_CurrentState);

            m_IsStateBlending = false;
            m_CurrentState = m_BlendToState;
        }
        else
        {
            // The setter writes these shares straight onto each state's current clip weight.
            m_CurrentState.StateBlendWeight = 1.0f - m_StateBlendLerpValue;
            m_BlendToState.StateBlendWeight = m_StateBlendLerpValue;
        }

    }

    public void SwitchToState(string inStateName, bool inUseStateBlending = false)
    {
        if(!enabled)
        {
            return;
        }
        // Requests for the current state, or for the state already being blended to, are ignored,
        // so repeated calls don't restart anything.
        if((m_CurrentState != null && inStateName == m_CurrentState.m_StateName) || (m_IsStateBlending && m_BlendToState.m_StateName == inStateName))
        {
            return;
        }

        AnimState state = null;
        for(int i = 0; i < m_AnimStates.Count; ++i)
        {
            if(m_AnimStates[i].m_StateName == inStateName)
            {
                state = m_AnimStates[i];
                break;
            }
        }

        CustomLog.LogAnim("-Asked to switch to a new state:" + inStateName, null);

        if(state != null)
        {
            if(inUseStateBlending && state.m_StateBlendInEnabled)
            {
                // A second blend cuts the running one short: the old state exits, and the
                // half-faded target becomes current and fades out from there.
                if(m_IsStateBlending)
                {
                    m_CurrentState.OnStateBlendOutFinished(m_BlendToState);
                    m_CurrentState = m_BlendToState;
                }

                if(m_CurrentState)
                {
                    m_CurrentState.OnStateBlendOutStarted(state);
                }

                m_StateBlendLerpValue = 0f;
                // Set before the target is entered, so when its first clip starts during the
                // blend, SetNextAnim enables it at the blend weight rather than calling Play or
                // CrossFade on the whole layer.
                m_IsStateBlending = true;

                state.OnStateBlendInStarted(m_CurrentState);                
                m_BlendToState = state;
            }
            else
            {
                // A blend under way is dropped: its target leaves as well as the current state.
                if(m_IsStateBlending)
                {
                    m_BlendToState.OnStateExit(state);
                }
                m_IsStateBlending = false;
                m_BlendToState = null;
                SetAnimState(state);
            }
        }
        else
        {
            Debug.LogWarning("Could not find AnimState with name: " + inStateName);
        }
    }
    /// <summary>
    /// Exits the old state (clips muted and rewound, state asleep), then enters the new one.
    /// m_CurrentState is updated last so OnStateEnter receives the outgoing state.
    /// </summary>
    private void SetAnimState(AnimState inState)
    {
        if(m_CurrentState != null)
        {
            m_CurrentState.OnStateExit(inState);
        }

        // Entered without a blend, the state plays at full weight at once.
        inState.m_StateBlendWeight = 1.0f;
        inState.OnStateEnter(m_CurrentState);
        m_CurrentState = inState;
    }

    /// <summary>
    /// Only the current state counts; a state still being blended to is not reported.
    /// </summary>
    public bool IsInState(string inStateName)
    {
        if(m_CurrentState != null && inStateName == m_CurrentState.m_StateName)
            return true;
        else
            return false;

    }

    // ### Get and Set State Parameters and settings ### 
    // To be able to change animations based on values, 
    // stats, direction etc, the StateMachine has to be able 
    // to set params that each state can use to pick new animations etc.

    public void SetCurrentStateSpeed(float inSpeed)
    {
        if(m_CurrentState != null)
        {
            m_CurrentState.SetAnimSpeed(inSpeed);
        }
    }

    /// <summary>
    /// Stops at the first name match, so if two states share a parameter name only the first listed
    /// one is set.
    /// </summary>
    public void SetParamValue(string inParamName, float inParamValue)
    {
        bool found = false;
        int count = m_AnimParams.Count;
        for(int i = 0; i < count; ++i)
        {
            if(m_AnimParams[i].m_ParamName == inParamName)
            {
                found = true;
                m_AnimParams[i].SetValue(inParamValue);
                break;
            }
        }
        if(!found)
        {
            Debug.LogWarning("Could not find param with name:" + inParamName);
        }
    }

    /// <summary>
    /// Returns -99999 when the name is missing. The loop has no break, so with duplicate names the
    /// last match is returned, unlike SetParamValue.
    /// </summary>
    public float GetParamValue(string inParamName)
    {
        float returnValue = -99999f;
        bool found = false;
        int count = m_AnimParams.Count;
        for(int i = 0; i < count; ++i)
        {
            if(m_AnimParams[i].m_ParamName == inParamName)
            {
                found = true;
                returnValue = m_AnimParams[i].GetValue();
            }
        }
        if(!found)
        {
            Debug.LogWarning("Could not find param with name:" + inParamName);
        }
        return returnValue;
    }

    // Helper functions ::::

    public void EnableMachine(bool inEnable, bool inUseStateBlending = false)
    {
        if(inEnable)
        {
            if( m_IdleState)
            {
                SwitchToState(m_IdleState.m_StateName, inUseStateBlending);
            }
            else
            {
                Debug.LogWarning("AnimStateMachine has no IdleState set!");
            }
        }
        else
        {
            SwitchToState("Disabled",inUseStateBlending);
        }
    }

    /// CallBacks from child animstates:
    public void OnStateAnimClipAtEnd(AnimState inState)
    {
        m_DC.OnAnimStateAtEnd(inState);
    }
}

#region AnimState -------------------------------------------------------------------------
/// A base animation state, that will hold a possible list of AnimatonClips
/// The StateMachine will be responsible for choosing which 
/// Animation to play based on type of the State defined.
public abstract class AnimState : MonoBehaviour
{
    /// <summary>
    /// Start copies this into enabled, so an inactive state gets no FixedUpdate until WakeUp.
    /// </summary>
    protected bool m_IsActive;
    /// <summary>
    /// Subclasses set this to ask for a new pick. The base FixedUpdate acts on it only with two or
    /// more entries, and the base ChooseAnimData clears it.
    /// </summary>
    protected bool m_RequiresChoosing = false;
    protected DogAIController m_AI;

    protected Animation m_Anim;
    protected AnimStateMachine m_ParentAnimSM;
    /// <summary>
    /// A snapshot of m_Data.Count taken in Initialize; the exit and speed loops use it rather than
    /// the live count.
    /// </summary>
    protected int m_AnimClipCount;
    protected AnimData m_CurrentAnimData;

    /// <summary>
    /// Set by GoToSleep; if it is still set when Start runs, the state wakes itself.
    /// </summary>
    [HideInInspector] public bool m_RequiresAwakening;
    public bool m_CallbackOnAnimClipAtEnd = true;

    public string m_StateName = "Default";
    public bool m_StateBlendInEnabled = true;
    public float m_StateBlendInTime = 0.5f;
    [HideInInspector] public float m_StateBlendWeight = 0f;
    /// <summary>
    /// The setter pushes the value onto the single current clip only; other enabled clips of the
    /// state keep their weights.
    /// </summary>
    public float StateBlendWeight
    {
        get{ return m_StateBlendWeight; }
        set
        {
            m_StateBlendWeight = value;

            if(!string.IsNullOrEmpty(m_CurrentAnimClipName) && m_Anim[m_CurrentAnimClipName] != null)
            {
                m_Anim[m_CurrentAnimClipName].weight = value;
            }
        }
    }

    public List<AnimData> m_Data = new List<AnimData>();

    /// <summary>
    /// Time since the current clip started, in fixed steps; it is reset in SetNextAnim.
    /// </summary>
    [HideInInspector] public float m_AnimDataTime = 0;
    /// <summary>
    /// Counts clip ends. normalizedTime keeps growing across loops, so normalizedTime minus this is
    /// the progress in the current pass. Example: 2.3 after two ends gives 0.3.
    /// </summary>
    [HideInInspector] public int m_LoopsDone = 0;
    /// <summary>
    /// -1 means nothing pending. FixedUpdate starts the clip whenever this differs from the current
    /// index.
    /// </summary>
    [HideInInspector] protected int m_NextAnimDataIndex = -1;
    public int NextAnimDataIndex{get{ return m_NextAnimDataIndex; }
    set
    {
        m_NextAnimDataIndex = value;
    }}
    [HideInInspector] public int m_CurrentAnimDataIndex = -1;
    [HideInInspector] public string m_CurrentAnimClipName = string.Empty;

    public bool IsActive {get{return m_IsActive;}}

    public virtual void Start()
    {
        this.enabled = m_IsActive;

        if(m_RequiresAwakening)
        {
            WakeUp();
        }
    }

    public virtual void Initialize(AnimStateMachine inAnimSM)
    {
        m_ParentAnimSM = inAnimSM;
        m_AnimClipCount = m_Data.Count;

        // The controller is found through ClientManager.MainClient, not taken from the machine
        // passed in.
        m_AI = ClientManager.MainClient.gameObject.GetComponent<DogAIController>();
        if(m_AI == null)
        {
            Debug.LogWarning("AnimState couldn't find DogAI");
        }
    }

    public void ResetState()
    {
        m_CurrentAnimDataIndex = -1;
        m_NextAnimDataIndex = -1;
    }

    public virtual void FixedUpdate()
    {
        if(m_Data.Count>1 && m_RequiresChoosing)
        {
            ChooseAnimData();
        }

        // m_Anim is assigned only in WakeUp, so a state that has never woken stops here.
        if(m_Anim==null)
            return;

        if(m_NextAnimDataIndex != m_CurrentAnimDataIndex)
        {
            SetNextAnim();
        }

        if(m_CurrentAnimData==null)
            return;

        if(m_CurrentAnimData.m_UsesRootMotion && m_CurrentAnimData.m_RootMotionCurvesReady)
        {
            UpdateCurrentRootMotion();
        }

        // Each event fires once per pass when progress reaches its trigger time, and a VO key
        // takes precedence over an AudioClip. An event with neither is never marked fired and is
        // checked every tick.
        if(m_ParentAnimSM.SoundEventsEnabled && m_CurrentAnimData != null && m_CurrentAnimData.m_SoundEvents.Count > 0)
        {
            foreach(AnimData.C_SoundEvent soundEvt in m_CurrentAnimData.m_SoundEvents)
            {
                if( (m_Anim[m_CurrentAnimClipName].normalizedTime-m_LoopsDone) >= soundEvt.m_TriggerNormalizedTime  && !soundEvt.m_HasBeenFired)
                {
                    if(!string.IsNullOrEmpty(soundEvt.m_VOEventKey))
                    {
                        VOEventManager.PlayEvent(soundEvt.m_VOEventKey, false, VOEventContainer.kNEXT_RANDOM_DATA);
                        soundEvt.m_HasBeenFired=true;
                    }
                    else if(soundEvt.m_AudioClip!=null)
                    {
                        soundEvt.m_SourcePlayer = NGUITools.PlaySound(soundEvt.m_AudioClip,1.0f, 1.0f);
                        soundEvt.m_HasBeenFired = true;
                    }
                }
            }
        }
        // The animation clips we are currently playing are all at an end
        if(m_Anim[m_CurrentAnimClipName].normalizedTime-m_LoopsDone >= 0.999f)
        {
            if(m_Data[m_CurrentAnimDataIndex].m_UsesRootMotion && m_Data[m_CurrentAnimDataIndex].m_RootMotionCurvesReady)
            {
                m_AI.ResetRootMotion(m_CurrentAnimClipName);
            }
            OnAnimClipAtEnd();
        }
        
        m_AnimDataTime += Time.fixedDeltaTime;
    }

    /// <summary>
    /// Starts the pending entry. If the entry or its clip is missing it returns without updating
    /// the current index, so the next and current indices stay different and it tries again every
    /// tick.
    /// </summary>
    private void SetNextAnim()
    {
        if(m_Data[m_NextAnimDataIndex] == null || m_Data[m_NextAnimDataIndex].m_AnimClip == null)
        {
            CustomLog.LogAnim("Could not find data for the next animation to play!", null);
            return;
        }

        if(m_CurrentAnimData != null && m_CurrentAnimData.m_UsesRootMotion)
        {
            m_AI.RemoveRootMotion(m_CurrentAnimClipName);
        }

        // Store the name for this clip
        string nextAnimClip = m_Data[m_NextAnimDataIndex].m_AnimClip.name;

        CustomLog.LogAnim(m_StateName + " starting to play AnimClip: " + nextAnimClip, null);

        // During a machine blend, Play and CrossFade would act on the whole layer and cut the
        // other state's clips. So the outgoing clip is disabled with its weight restored to 1, and
        // the new one is enabled at this state's blend weight.
        if(m_ParentAnimSM.IsStateBlending)
        {
            if(!string.IsNullOrEmpty(m_CurrentAnimClipName))
            {
                m_Anim[m_CurrentAnimClipName].weight = 1f;
                m_Anim[m_CurrentAnimClipName].enabled = false;
            }

            m_Anim[nextAnimClip].enabled = true;
            m_Anim[nextAnimClip].weight = m_StateBlendWeight;
        }
        else
        {
            // A positive duration fades from the layer's other clips. Otherwise Play with
            // StopSameLayer stops them at once.
            if(m_Data[m_NextAnimDataIndex].m_CrossfadeInOutDuration > 0.0f)
            {
                m_Anim.CrossFade(nextAnimClip, m_Data[m_NextAnimDataIndex].m_CrossfadeInOutDuration);
                CustomLog.LogAnim("-->Called Crossfade on new animation called:" + nextAnimClip, null);
            }
            else
            {
                m_Anim.Play(nextAnimClip,PlayMode.StopSameLayer);
                CustomLog.LogAnim("-->Called Play on new animation called:" + nextAnimClip, null);
            }
        }
        m_CurrentAnimClipName = nextAnimClip;
        m_CurrentAnimDataIndex = m_NextAnimDataIndex;
        m_CurrentAnimData = m_Data[m_CurrentAnimDataIndex];

        // A new clip starts with zero time and zero passes, so sound-event progress and clip-end
        // detection begin afresh.
        m_AnimDataTime = 0f;
        m_LoopsDone = 0;

        // Registers the clip's root motion from its curves sampled at time 0; nothing is
        // registered while the controller reports itself disabled.
        if(m_CurrentAnimData.m_UsesRootMotion && m_CurrentAnimData.m_RootMotionCurvesReady && m_AI.IsEnabled)
        {
            Vector3 rootPos = Vector3.zero;
            Quaternion rootRot = Quaternion.identity;

            // Evaluate start values
            rootPos.x = m_CurrentAnimData.m_RootMotionPositionX.Evaluate(0f);
            rootPos.y = m_CurrentAnimData.m_RootMotionPositionY.Evaluate(0f);
            rootPos.z = m_CurrentAnimData.m_RootMotionPositionZ.Evaluate(0f);

            rootRot.x = m_CurrentAnimData.m_RootMotionRotationX.Evaluate(0f);
            rootRot.y = m_CurrentAnimData.m_RootMotionRotationY.Evaluate(0f);
            rootRot.z = m_CurrentAnimData.m_RootMotionRotationZ.Evaluate(0f);
            rootRot.w = m_CurrentAnimData.m_RootMotionRotationW.Evaluate(0f);

            m_AI.AddRootMotion(m_CurrentAnimClipName,rootPos,rootRot);
        }
    }

    /// <summary>
    /// Samples the curves at the clip's time in seconds, not normalized time, once per fixed step.
    /// </summary>
    private void UpdateCurrentRootMotion()
    {
        float currAnimClipTime = m_Anim[m_CurrentAnimClipName].time;

        Vector3 rootPos = Vector3.zero;
        Quaternion rootRot = Quaternion.identity;

        rootPos.x = m_CurrentAnimData.m_RootMotionPositionX.Evaluate(currAnimClipTime);
        rootPos.y = m_CurrentAnimData.m_RootMotionPositionY.Evaluate(currAnimClipTime);
        rootPos.z = m_CurrentAnimData.m_RootMotionPositionZ.Evaluate(currAnimClipTime);

        rootRot.x = m_CurrentAnimData.m_RootMotionRotationX.Evaluate(currAnimClipTime);
        rootRot.y = m_CurrentAnimData.m_RootMotionRotationY.Evaluate(currAnimClipTime);
        rootRot.z = m_CurrentAnimData.m_RootMotionRotationZ.Evaluate(currAnimClipTime);
        rootRot.w = m_CurrentAnimData.m_RootMotionRotationW.Evaluate(currAnimClipTime);

        m_AI.UpdateRootMotion(m_CurrentAnimClipName, rootPos, rootRot);
    }

    // Handles setting this state active and "reinitialize" the state.
    public virtual void WakeUp()
    {
        CustomLog.LogAnim("Waking up state:" + m_StateName, null);
        m_RequiresAwakening = false;
        m_IsActive = true;
        this.enabled = true;

        // The Animation is looked up on this state's own GameObject, so the states must sit beside
        // the machine's Animation.
        if(m_Anim == null)
        {
            m_Anim = this.GetComponent<Animation>();
        }

        // Only the pending index is set here; the clip starts on the next FixedUpdate unless a
        // subclass forces it.
        ChooseAnimData();
    }

    /// <summary>
    /// Stops only the current clip and needs m_Anim, so it assumes the state has been woken.
    /// </summary>
    public void GoToSleep()
    {
        m_Anim.Stop(m_CurrentAnimClipName);
        m_RequiresAwakening = true;
        m_IsActive = false;
        this.enabled = false;
    }

    /// <summary>
    /// Indices at or above the count are ignored. inForceSet starts the clip now instead of waiting
    /// for FixedUpdate.
    /// </summary>
    public void SetActiveAnimData(int inIndex, bool inForceSet = false)
    {
        if(m_NextAnimDataIndex != inIndex && inIndex < m_Data.Count)
        {
            m_NextAnimDataIndex = inIndex;
        }

        if(inForceSet)
        {
            SetNextAnim();
        }
    }

    public AnimationState GetActiveAnimation()
    {
        // A state never woken (Disabled, current while the body blends back to Idle) has no
        // Animation, and so no clip.
        return m_Anim != null ? m_Anim[m_CurrentAnimClipName] : null;
    }

    /// Each state should override this function and define its own way
    /// to pick the next animation to run from the given animations.
    public virtual void ChooseAnimData()
    {
        // With no entries it only warns; clearing the flag stops the base FixedUpdate from asking
        // again.
        if(m_Data.Count == 0)
        {
            CustomLog.Warn("No AnimData given in AnimState: " + m_StateName);
        }
        m_RequiresChoosing = false;
    }

    public virtual void OnStateEnter(AnimState inPreviousState)
    {
        CustomLog.LogAnim("OnStateEnter of AnimState: " + m_StateName + " from previous state:" + (inPreviousState? inPreviousState.m_StateName : string.Empty), null);

        WakeUp();
    }

    /// <summary>
    /// Mutes, zeroes and rewinds every clip of the state and drops their root motion.
    /// ClearSoundEvents must run before the indices reset, because it finds the events through
    /// m_CurrentAnimDataIndex.
    /// </summary>
    public virtual void OnStateExit(AnimState inNextState)
    {
        CustomLog.LogAnim("OnStateExit of AnimState: " + m_StateName, null);

        for(int i = 0; i < m_AnimClipCount; ++i)
        {
            if(m_Data[i].m_AnimClip==null)
                continue;

            string clipName = m_Data[i].m_AnimClip.name;
            m_Anim[clipName].enabled = false;
            m_Anim[clipName].weight = 0f;
            m_Anim[clipName].time = 0f;
            if(m_Data[i].m_UsesRootMotion)
            {
                m_AI.RemoveRootMotion(clipName);
            }
        }

        ClearSoundEvents();

        m_CurrentAnimDataIndex = -1;
        m_NextAnimDataIndex = -1;

        GoToSleep();
    }

    /// <summary>
    /// Starting a blend-in is a full enter, so the state wakes and picks its clip at once.
    /// </summary>
    public virtual void OnStateBlendInStarted(AnimState inPreviousState)
    {
        CustomLog.LogAnim("OnStateBlendInStarted of AnimState: " + m_StateName, null);

        OnStateEnter(inPreviousState);
    }

    public virtual void OnStateBlendInFinished(AnimState inPreviousState)
    {
        CustomLog.LogAnim("OnStateBlendInFinished of AnimState: " + m_StateName, null);
        // Writes the field, not the setter, so no clip weight is touched here.
        m_StateBlendWeight =1.0f;
    }
    public virtual void OnStateBlendOutStarted(AnimState inNextState)
    {
        CustomLog.LogAnim("OnStateBlendOutStarted of AnimState: " + m_StateName, null);
    }

    /// <summary>
    /// Weight 0 first, then the same exit an instant switch performs.
    /// </summary>
    public virtual void OnStateBlendOutFinished(AnimState inNextState)
    {
        CustomLog.LogAnim("OnStateBlendOutFinished of AnimState: " + m_StateName + "->nextState:" + inNextState.m_StateName, null);
        m_StateBlendWeight = 0f;
        OnStateExit(inNextState);
    }

    /// <summary>
    /// Counts the pass and re-arms its sound events so they fire again on the next pass. The clip's
    /// weight is reset to 1, then the machine is told if m_CallbackOnAnimClipAtEnd is set.
    /// </summary>
    public virtual void OnAnimClipAtEnd()
    {
        CustomLog.LogAnim("OnAnimClipAtEnd:" + m_CurrentAnimClipName + " with m_LoopsDone:" + m_LoopsDone, null);

        m_LoopsDone++;
        ClearSoundEvents();

        m_Anim[m_CurrentAnimClipName].weight = 1f;

        if(m_CallbackOnAnimClipAtEnd)
        {
            m_ParentAnimSM.OnStateAnimClipAtEnd(this);
        }
    }

    /// <summary>
    /// Re-arms every event of the current entry. A source is stopped only while it still plays this
    /// event's clip, so a sound it has since moved on to is left alone.
    /// </summary>
    public void ClearSoundEvents()
    {
        if(m_CurrentAnimDataIndex >= 0 && m_CurrentAnimDataIndex < m_Data.Count && m_Data[m_CurrentAnimDataIndex].m_SoundEvents.Count > 0)
        {
            foreach(AnimData.C_SoundEvent soundEvt in m_Data[m_CurrentAnimDataIndex].m_SoundEvents)
            {
                soundEvt.m_HasBeenFired=false;
                if(soundEvt.m_SourcePlayer != null)
                {
                    if(soundEvt.m_SourcePlayer.isPlaying && soundEvt.m_SourcePlayer.clip == soundEvt.m_AudioClip)
                    {
                        soundEvt.m_SourcePlayer.Stop();
                    }
                    soundEvt.m_SourcePlayer = null;
                }
            }
        }
    }

    /// <summary>
    /// Applies the speed to every clip of the state that has one, not just the playing clip.
    /// </summary>
    public virtual void SetAnimSpeed(float inSpeed)
    {
        for(int i = 0; i < m_AnimClipCount; ++i)
        {
            if(m_Data[i].m_AnimClip != null)
            {
                m_Anim[m_Data[i].m_AnimClip.name].speed = inSpeed;
            }
        }
    }
    /// <summary>
    /// Crossfades to a fixed pose clip for the given pose, then calls OnAnimClipAtEnd by name after
    /// the blend time. Any other pose value skips the crossfade but still schedules that call.
    /// </summary>
    public void BlendOutCurrentAnim(float inBlendTime, DogAIState.eQuickFinishPose inEndPose)
    {

        switch(inEndPose)
        {
            case(DogAIState.eQuickFinishPose.StandPose):       m_Anim.CrossFade("DOG_STAND_STATIC",  inBlendTime); break;
            case(DogAIState.eQuickFinishPose.WalkPose):        m_Anim.CrossFade("DOG_WALK_STATIC",   inBlendTime); break;
            case(DogAIState.eQuickFinishPose.SleepPose):       m_Anim.CrossFade("DOG_SITTING_STATIC",inBlendTime); break;
        }

        Invoke("OnAnimClipAtEnd", inBlendTime);
    }
}

#endregion AnimState -------------------------------------------------------------------------
