/*
 * Drives a scrollable results panel that lists awards and animates their payout one by one,
 * counting credit and XP totals up on two labels. Callers add awards with AddAward, where awards
 * of the same type are merged. They then call Init to build one grid item per award and reset the
 * animation, and then Play. Skip speeds the animation up, and Finished turns true once every award
 * has been shown. UpdateAnimation is a state machine that, for each award in list order, scrolls
 * the grid until the item lies inside the clipped panel and then runs a fade-in, award and
 * fade-out sequence on it. The counted totals are display only; ConfirmAwards adds the summed
 * values to the player's credit and XP.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwardPanel : MonoBehaviour
{



    /// <summary>
    /// Top-level steps; each Into and OutOf state lasts one frame and only starts or finishes the
    /// step between them.
    /// </summary>
    public enum EAwardPanelState
    {
        Start = 0,

        IntoTransition,
        Transitioning,
        OutOfTransition,

        IntoAwarding,
        Awarding,
        OutOfAwarding,

        End,
    }

    /// <summary>
    /// Sub-phases of one award's Awarding step, each timed by m_AwardTweenTime.
    /// </summary>
    public enum EAwardingAnimState
    {
        FadeIn = 0,
        Award,
        FadeOut,
    }



    #region Parameters

    public UILabel                  m_CreditLabel                               = null;

    public UILabel                  m_XPLabel                                   = null;

    public UIDraggablePanel         m_DragPanel                                 = null;

    public UIGrid                   m_ItemGrid                                  = null;

    public Object                   m_ItemPrefab                                = null;

    public bool                     m_ShowAwardsWithZeroPoints                  = false;

    /// <summary>
    /// Multiplier applied to frame time once Skip is called, e.g. 5 makes every phase run five
    /// times faster.
    /// </summary>
    public float                    m_SkipSpeed                                 = 5.0f;

    public Vector3                  m_CenterPosition                            = new Vector3();

    public float                    m_StartDelayTime                            = 0.5f;

    /// <summary>
    /// Duration of the grid scroll that brings the next item into view.
    /// </summary>
    public float                    m_TrainsitionTweenTime                      = 1.0f;

    public float                    m_AwardFadeInTime                           = 0.2f;

    public float                    m_AwardAwardTime                            = 1.0f;

    public float                    m_AwardFadeOutTime                          = 0.2f;

    public AudioSource              m_AwardLoopSource                           = null;

    public AudioSource              m_AwardLoopEndSource                        = null;

    #endregion // Parameters



    #region Non-Public Instance Variables

    /// <summary>
    /// Countdown for the top-level states, reduced by the scaled frame time on each update.
    /// </summary>
    private float                   m_TweenTime                                 = 0.0f;
    private float                   m_AwardTweenTime                            = 0.0f;
    /// <summary>
    /// 1 normally and m_SkipSpeed after Skip; Reset sets it back to 1.
    /// </summary>
    private float                   m_TweenSpeed                                = 1.0f;

    /// <summary>
    /// Displayed running totals, kept as floats so fractional per-frame increments accumulate
    /// before rounding for the labels.
    /// </summary>
    private float                   m_CreditValue                               = 0.0f;
    private float                   m_XPValue                                   = 0.0f;

    /// <summary>
    /// Frame time multiplied by m_TweenSpeed; computed in Update and used by every countdown.
    /// </summary>
    private float                   m_PanelDeltaTime                            = 0.0f;
    
    private EAwardPanelState        m_State                                     = EAwardPanelState.Start;
    private EAwardingAnimState      m_AwardingState                             = EAwardingAnimState.FadeIn;

    private bool                    m_bPlaying                                  = false;
    /// <summary>
    /// Makes Start run its checks once, whether Unity or Init calls it first.
    /// </summary>
    private bool                    m_bStarted                                  = false;

    /// <summary>
    /// Time spent in the Award phase of the current item, used to work out the remainder added at
    /// timeout.
    /// </summary>
    private float                   m_TimeSpentAwarding                         = 0.0f;

    /// <summary>
    /// Index into m_Awards of the item being processed; set to 0 when the start delay ends.
    /// </summary>
    private int                     m_ActiveAwardIdx                            = -1;

    /// <summary>
    /// Grid's local position captured in Start and restored by Reset.
    /// </summary>
    private Vector3                 m_GridOrigin                                = new Vector3();

    public bool Finished
    {
        get { return m_State == EAwardPanelState.End; }
    }

    private List<AwardPanelItem.C_PanelAwardInfo>   m_Awards                    = new List<AwardPanelItem.C_PanelAwardInfo>();

    #endregion // Non-Public Instance Variables



    /// <summary>
    /// Awards with no credit and no XP are dropped unless m_ShowAwardsWithZeroPoints is set. An
    /// award whose type is already listed is merged into that entry, so the list holds at most one
    /// entry per type.
    /// </summary>
    public void AddAward( AwardPanelItem.C_PanelAwardInfo newInfo )
    {
        if( m_ShowAwardsWithZeroPoints == false && 
            newInfo.CreditValue == 0 && 
            newInfo.XPValue == 0 )
        {
            return;
        }

        // Iterate over award list to see if we're combining with an existing award
        AwardPanelItem.C_PanelAwardInfo existingInfo = null;
        foreach( AwardPanelItem.C_PanelAwardInfo i in m_Awards )
        {
            if( i.Type == newInfo.Type )
            {
                existingInfo = i;
                break;
            }
        }

        if( existingInfo == null )
        {
            m_Awards.Add( newInfo );
        }
        else
        {
            // Combining the award rewards with an existing award so we don't need to show them twice
            existingInfo.CombineWith( newInfo );
        }
    }

    /// <summary>
    /// Disables the component when any required reference is missing; Init, ClearAwards, Play and
    /// Reset then return early.
    /// </summary>
    private void Start()
    {
        if( m_bStarted == false )
        {
            if( m_CreditLabel == null || 
                m_XPLabel == null || 
                m_DragPanel == null || 
                m_ItemGrid == null || 
                m_ItemPrefab == null)
            {
                enabled = false;
            }
            else
            {
                m_GridOrigin = m_ItemGrid.gameObject.transform.localPosition;
            }

            m_bStarted = true;
        }
    }

    /// <summary>
    /// Rebuilds the grid from m_Awards: it removes existing children, instantiates one prefab per
    /// award and links each to its award through Initialise. It then resets the animation and
    /// repositions the grid. Must be called after awards are added and before Play, since the
    /// animation reaches each item through its award's Item.
    /// </summary>
    public void Init()
    {
        if( m_bStarted == false )
        {
            Start();
        }

        if( enabled == false ) return;

        LucidStaticUtils.RemoveChildren( m_ItemGrid.gameObject, true );

        Vector3         oPos  = Vector3.zero;
        Quaternion      oRot  = Quaternion.identity;
        Vector3         oScale= Vector3.one;

        GameObject      item  = null;
        AwardPanelItem  panelItem = null;
        UIDragPanelContents contents = null;

        // Highest power of ten in the award count, used below as the padding width.
        int digits = Mathf.FloorToInt( Mathf.Log10( m_Awards.Count ) );

        for( int i = 0; i < m_Awards.Count; ++i )
        {
            item					= GameObject.Instantiate( m_ItemPrefab ) as GameObject;
			if( item != null )
			{
                item.hideFlags          = HideFlags.HideAndDontSave;

                // Generate a name that can be sorted in order
                string numStr           = string.Empty;
                // Pads the index with zeros to the width of the count; with 12 awards, index 3
                // becomes "03" and index 10 stays "10".
                for( int pow = digits - Mathf.FloorToInt(Mathf.Log10(i)); pow > 0; --pow )
                {
                    numStr += "0";
                }
                item.name               = numStr + i.ToString() + " " + m_Awards[i].Type.ToString();

				// Store local transform
				oPos  					= item.transform.localPosition;
                oRot  					= item.transform.localRotation;
                oScale					= item.transform.localScale;
                
				// Set parent transform
				item.transform.parent   = m_ItemGrid.gameObject.transform;
                
				// Restore local transform
				item.transform.localPosition   = oPos;
                item.transform.localRotation   = oRot;
                item.transform.localScale      = oScale;

                if( ( panelItem = item.GetComponent<AwardPanelItem>() ) != null )
                {
                    // Sets the award's Item back-reference that StartTransitioning and
                    // StartAwarding depend on.
                    panelItem.Initialise( m_Awards[i] );
                }

                if( ( contents = item.GetComponent<UIDragPanelContents>() ) != null )
                {
                    // Lets drags on this item scroll the panel.
                    contents.draggablePanel = m_DragPanel;
                }
			}
        }
        
        Reset();
        m_ItemGrid.Reposition();
    }

    /// <summary>
    /// Adds the summed credit and XP of all listed awards to the player in one step, whatever the
    /// animation state; with clear true the list and grid items are cleared afterwards.
    /// </summary>
    public void ConfirmAwards( bool clear = true )
    {
        int accumulatedCredit = 0;
        int accumulatedXP = 0;
        foreach( AwardPanelItem.C_PanelAwardInfo i in m_Awards )
        {
            accumulatedCredit += i.CreditValue;
            accumulatedXP += i.XPValue;
        }

        GameCredit.Instance.InGameCredit    += accumulatedCredit;
        PlayerLevel.Instance.XP             += accumulatedXP;

        if( clear ) ClearAwards();
    }

    /// <summary>
    /// The list is always cleared; grid children are removed only while the component is enabled.
    /// </summary>
    public void ClearAwards()
    {
        m_Awards.Clear();

        if( enabled == false ) return;

        LucidStaticUtils.RemoveChildren( m_ItemGrid.gameObject, false );
    }

    public void Play()
    {
        if( enabled == false ) return;

        m_bPlaying = true;
    }
    
    /// <summary>
    /// Returns the animation to its beginning: grid at its origin, start delay pending, normal
    /// speed and zeroed totals. It does not change whether playback is on.
    /// </summary>
    public void Reset()
    {
        if( enabled == false ) return;

        m_ItemGrid.gameObject.transform.localPosition     = m_GridOrigin;
        m_TweenTime = m_StartDelayTime;
        m_State     = EAwardPanelState.Start;
        m_TweenSpeed= 1.0f;

        m_CreditValue = 0.0f;
        m_XPValue = 0.0f;
        m_CreditLabel.text  = Mathf.RoundToInt( m_CreditValue ).ToString();
        m_XPLabel.text      = Mathf.RoundToInt( m_XPValue ).ToString();
    }

    /// <summary>
    /// The animation advances only while playing, using frame time scaled by m_TweenSpeed.
    /// </summary>
    private void Update()
    {
        if( m_bPlaying )
        {
            m_PanelDeltaTime = Time.deltaTime * m_TweenSpeed;
            UpdateAnimation();
        }
    }

    /// <summary>
    /// Has effect only during playback; the faster speed stays until Reset.
    /// </summary>
    public void Skip()
    {
        if( m_bPlaying == false ) return;

        m_TweenSpeed = m_SkipSpeed;
    }

    public void Pause()
    {
        m_bPlaying = false;
    }

    /// <summary>
    /// Called from the End state, which stops further updates while Finished stays true.
    /// </summary>
    private void OnFinished()
    {
        Pause();
    }

    /// <summary>
    /// Advances the state machine one step per frame. After the start delay it repeats transition
    /// then awarding for each index from 0. It moves to End when the index passes the last award,
    /// which happens at once when the list is empty.
    /// </summary>
    private void UpdateAnimation()
    {
        m_TweenTime = m_TweenTime - m_PanelDeltaTime;

        switch( m_State )
        {
            case EAwardPanelState.Start:                            
                if( m_TweenTime < 0.0f ) 
                {
                    m_ActiveAwardIdx    = 0;
                    m_State             = EAwardPanelState.IntoTransition;
                }
                break;
                
            case EAwardPanelState.IntoTransition:
                // When no scroll is needed StartTransitioning leaves m_TweenTime as it is, so
                // Transitioning ends as soon as that countdown is below zero.
                m_State = StartTransitioning( m_ActiveAwardIdx ) == true ? EAwardPanelState.Transitioning : EAwardPanelState.End;
                break;
                
            case EAwardPanelState.Transitioning:                    
                if( m_TweenTime < 0.0f ) 
                {
                    m_State = EAwardPanelState.OutOfTransition;
                }
                break;
                
            case EAwardPanelState.OutOfTransition:
                m_State = EAwardPanelState.IntoAwarding;
                break;
                
            case EAwardPanelState.IntoAwarding:
                m_State = StartAwarding(m_ActiveAwardIdx) == true ? EAwardPanelState.Awarding : EAwardPanelState.End;
                break;
                
            case EAwardPanelState.Awarding:                    
                if( UpdateAwarding() == false )
                {
                    m_State = EAwardPanelState.OutOfAwarding;
                }
                break;
                
            case EAwardPanelState.OutOfAwarding:
                ++m_ActiveAwardIdx;
                m_State = EAwardPanelState.IntoTransition;
                break;
                
            case EAwardPanelState.End:
                OnFinished();
                break;
                
            default:
                break;
        }

    }

    /// <summary>
    /// Works in the grid's parent space. The item's extent is its grid-relative y plus the grid's
    /// y, half a cell height each way; the panel's extent is its y plus the clip centre, half the
    /// clip height each way. Returns false only for an index outside the list.
    /// </summary>
    private bool StartTransitioning( int idx )
    {
        if( idx < 0 || idx > m_Awards.Count - 1 ) return false;

        m_ActiveAwardIdx = idx;

        // Calculate the bounds of the item holding the index, calculated with parent transforms
        float itemY = m_ItemGrid.gameObject.transform.localPosition.y + m_Awards[m_ActiveAwardIdx].Item.gameObject.transform.localPosition.y;
        float itemYMin = itemY - (m_ItemGrid.cellHeight * 0.5f);
        float itemYMax = itemY + (m_ItemGrid.cellHeight * 0.5f);

        // Calculate the bounds of the draggable panel
        float panelY = m_DragPanel.gameObject.transform.localPosition.y + m_DragPanel.panel.clipRange.y;
        float panelYMin = panelY - (m_DragPanel.panel.clipRange.w * 0.5f);
        float panelYMax = panelY + (m_DragPanel.panel.clipRange.w * 0.5f);

        // Example: with the panel's lower edge at -100 and the item's at -130, 30 is added to the
        // target y. With the panel's upper edge at 100 and the item's at 120, 20 is subtracted.
        // The lower edge is checked first.
        Vector3 target = m_ItemGrid.gameObject.transform.localPosition;

        // Calculate the offset that brings the target item inside the draggable panel
        // Move Down
        if( panelYMin > itemYMin ) target.y += (panelYMin - itemYMin);
        // Move Up
        else if( panelYMax < itemYMax ) target.y += (panelYMax - itemYMax);
        // No change needed
        else
        {
            return true;
        }

        // The state machine waits the tween's duration, counted in scaled time.
        m_TweenTime = m_TrainsitionTweenTime;

        TweenPosition.Begin( m_ItemGrid.gameObject, m_TrainsitionTweenTime, target );

        return true;
    }

    /// <summary>
    /// Starts the fade-in phase. m_TweenTime is set to the sum of the three phases, but the
    /// Awarding state ends when UpdateAwarding reports it, not on that countdown.
    /// </summary>
    private bool StartAwarding( int idx )
    {
        if( idx < 0 || idx > m_Awards.Count - 1 ) return false;

        m_ActiveAwardIdx    = idx;

        m_AwardingState     = EAwardingAnimState.FadeIn;
        m_TweenTime         = m_AwardFadeInTime + m_AwardAwardTime + m_AwardFadeOutTime;
        m_AwardTweenTime    = m_AwardFadeInTime;

        m_Awards[idx].Item.FadeInStart();

        return true;
    }

    /// <summary>
    /// Returns false once the fade-out phase times out. Each phase lasts until m_AwardTweenTime
    /// drops below zero, after which the next phase starts with its own duration.
    /// </summary>
    private bool UpdateAwarding()
    {
        bool finished       = false;

        m_AwardTweenTime    = m_AwardTweenTime - m_PanelDeltaTime;

        bool timeOut        = m_AwardTweenTime < 0.0f;

        // Rises from 0 to 1 as the current phase timer runs down over that phase's time.
        float phaseTime     = m_AwardingState == EAwardingAnimState.FadeIn ? m_AwardFadeInTime : m_AwardingState == EAwardingAnimState.Award ? m_AwardAwardTime : m_AwardFadeOutTime;
        // A zero-length phase gives 1 directly instead of dividing by zero; a fade-in of 0.2 s
        // with 0.05 s left gives 0.75.
        float fadeAlpha     = phaseTime == 0.0f ? 1.0f : 1.0f - ( m_AwardTweenTime / phaseTime );

        float deltaCredit   = 0.0f;
        float deltaXP       = 0.0f;

        switch( m_AwardingState )
        {
            case EAwardingAnimState.FadeIn:
                m_Awards[m_ActiveAwardIdx].Item.UpdateFadeIn( fadeAlpha );

                if( timeOut )
                {
                    m_AwardingState     = EAwardingAnimState.Award;
                    m_AwardTweenTime    = m_AwardAwardTime;
                    // Resets the elapsed award time that the timeout remainder is based on.
                    m_TimeSpentAwarding = 0.0f;
                }
                break;

            case EAwardingAnimState.Award:
                m_Awards[m_ActiveAwardIdx].Item.UpdateAwarding( fadeAlpha );

                deltaCredit = 0.0f;
                deltaXP = 0.0f;
                if( timeOut )
                {
                    if( m_Awards[ m_ActiveAwardIdx ].CreditValue != 0 ||
                        m_Awards[ m_ActiveAwardIdx ].XPValue != 0 )
                    {
                        // On timeout the rest of the award is added in one step: the amount times
                        // the share of the award time left. For example, 100 credit with 0.2 s of
                        // 1 s left adds 20.
                        float remainingShare = m_AwardAwardTime == 0.0f ? 1.0f : ( m_AwardAwardTime - m_TimeSpentAwarding ) / m_AwardAwardTime;
                        deltaCredit = (float)m_Awards[ m_ActiveAwardIdx ].CreditValue * remainingShare;
                        deltaXP = (float)m_Awards[ m_ActiveAwardIdx ].XPValue * remainingShare;
                    }

                    m_AwardingState     = EAwardingAnimState.FadeOut;
                    m_AwardTweenTime    = m_AwardFadeOutTime;

                    // The loop sound, started while counting an award with a value, stops at
                    // timeout; the end sound plays only for awards that have a value.
                    if( m_AwardLoopSource != null && m_AwardLoopSource.isPlaying == true )
                    {
                        m_AwardLoopSource.Stop();
                    }
                    if( m_Awards[ m_ActiveAwardIdx ].CreditValue != 0 || 
                        m_Awards[ m_ActiveAwardIdx ].XPValue != 0 )
                    {
                        if( m_AwardLoopEndSource != null )
                        {
                            m_AwardLoopEndSource.Play();
                        }
                    }
                }
                else if( m_Awards[ m_ActiveAwardIdx ].CreditValue != 0 ||
                         m_Awards[ m_ActiveAwardIdx ].XPValue != 0 )
                {
                    m_TimeSpentAwarding = m_TimeSpentAwarding + m_PanelDeltaTime;

                    // Each frame adds amount / award time * frame time; 100 credit over 1 s at
                    // 0.02 s per frame adds 2 per frame.
                    deltaCredit = (float)m_Awards[ m_ActiveAwardIdx ].CreditValue / m_AwardAwardTime * m_PanelDeltaTime;
                    deltaXP = (float)m_Awards[ m_ActiveAwardIdx ].XPValue / m_AwardAwardTime * m_PanelDeltaTime;

                    if( m_AwardLoopSource != null && m_AwardLoopSource.isPlaying == false )
                    {
                        m_AwardLoopSource.Play();
                    }
                }

                // Labels are rewritten only when something was added, and they show the rounded
                // running totals.
                if( deltaCredit != 0f || deltaXP != 0f )
                {
                    m_CreditValue += deltaCredit;
                    m_XPValue += deltaXP;

                    m_CreditLabel.text  = Mathf.RoundToInt( m_CreditValue ).ToString();
                    m_XPLabel.text      = Mathf.RoundToInt( m_XPValue ).ToString();
                }
                break;

            case EAwardingAnimState.FadeOut:
                m_Awards[m_ActiveAwardIdx].Item.UpdateFadeOut( fadeAlpha );

                if( timeOut )
                {
                    finished = true;
                    // Removes the outline effect from this item before the next award starts.
                    m_Awards[m_ActiveAwardIdx].Item.FadeOutFinish();
                }
                break;
        }


        return !finished;
    }
}
