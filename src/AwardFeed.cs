/*
 * Shows a stacked, scrolling feed of credit and XP award labels and applies those awards to the
 * player's totals. AddAwards turns each award definition into one credit entry and one XP entry.
 * It queues those with points (or all of them when m_ShowAwardsWithZeroPoints is set) and merges
 * matches into entries still waiting in the queue. Update then dequeues them one at a time, spaced
 * by m_TimeBetweenItems. Before a new entry is created, an item still sitting in the starting slot
 * first pushes the whole stack up by one item height. Each C_FeedItem runs its own fade in, hold
 * and fade out and is destroyed when it ends, while C_FeedAwardInfo labels read the currency
 * symbols from the single AwardFeed instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwardFeed : MonoBehaviour
{



    #region Definitions
    public class C_FeedAwardInfo : C_AwardInfo
    {
        public C_FeedItem       Item    = null;

        public C_FeedAwardInfo( EAwardType type, InspectableObjectInfo objectInfo, int credit, int xp ) : base( type, objectInfo, credit, xp )
        {
        }


        /// <summary>
        /// Every type except Challenge counts as a sub-award. ConfigureLabel prefixes those with
        /// "+", and FindDuplicateInfo only merges entries whose flag matches.
        /// </summary>
        public bool IsSubAward
        {
            get { return Type != EAwardType.Challenge; }
        }
        
        /// <summary>
        /// 0 means credit and 1 means XP. AddAward fills only one of the two values, so the
        /// non-zero one decides. An entry with both values at zero reports 1 and so shows the XP
        /// symbol.
        /// </summary>
        public int CurrencyType
        {
            get { return CreditValue > XPValue ? 0 : 1; }
        }



        /// <summary>
        /// Builds the localisation key from the type, with Item and Challenge prefixed by the
        /// object's GameKey, localises it and replaces &lt;value&gt; with symbol and amount. For
        /// example, credit 8 gives the credit symbol, a space and "8". Runs from the base
        /// constructor and again after CombineWith, so merged totals are re-rendered. Reads
        /// AwardFeed.instance, so a feed must exist whenever an entry is built.
        /// </summary>
        protected override void ConfigureLabel()
        {
            string labelKey = string.Empty;
            switch( Type )
            {
                case EAwardType.ClientHappiness:  labelKey = "HappinessFeedAward";                                    break;
                case EAwardType.Parlour:          labelKey = "ParlourFeedAward";                                      break;
                case EAwardType.Item:             labelKey = ObjectInfo.GameKey + "ItemFeedAward";                    break;
                case EAwardType.Challenge:        labelKey = ObjectInfo.GameKey + "FeedAward";                        break;
                default:                          labelKey = string.Empty;                                            break;
            }
            

            // Localise
            LabelText = Localization.Localize( labelKey );

            // Replace <value> field
            LabelText = LabelText.Replace( "<value>", CurrencyType == 0 ? AwardFeed.instance.CreditSymbol + " " + CreditValue.ToString() : AwardFeed.instance.XPSymbol + " " + XPValue.ToString() );

            if( IsSubAward )
            {
                LabelText = "+" + LabelText;
            }
        }
    }



    /// <summary>
    /// One on-screen feed entry: owns an instantiated prefab and drives its label's alpha through
    /// fade-in, hold and fade-out.
    /// </summary>
    public class C_FeedItem
    {
        public C_FeedAwardInfo      m_Info;

        public UILabel              m_Label                                         = null;
        public float                m_Timer                                         = 0.0f;
        public float                m_FadeInTime                                    = 0.25f;
        public float                m_ActiveTime                                    = 1.0f;
        public float                m_FadeOutTime                                   = 1.0f;
        public Color                m_ActiveColor                                   = Color.black;

        public GameObject           m_Item                                          = null;

        /// <summary>
        /// Forwards to the instantiated object's transform, so it requires m_Item to be non-null.
        /// </summary>
        public Vector3 localPosition
        {
            get { return m_Item.transform.localPosition; }
            set { m_Item.transform.localPosition = value; }
        }

        /// <summary>
        /// Timings are copied from the feed at creation, so later changes on the feed only affect
        /// entries created afterwards.
        /// </summary>
        public C_FeedItem( C_FeedAwardInfo info, AwardFeed feed )
        {
            m_Info          = info;

            m_Timer         = 0.0f;
            m_FadeInTime    = feed.m_ItemFadeInTime;
            m_ActiveTime    = feed.m_ItemActiveTime;
            m_FadeOutTime   = feed.m_ItemFadeOutTime;

            
            // Create item
            m_Item          = GameObject.Instantiate( feed.m_ItemPrefab ) as GameObject;
            if( m_Item != null )
            {
                // The object is hidden in the hierarchy and not saved with the scene; it is
                // removed explicitly in Destroyed.
                m_Item.hideFlags        = HideFlags.HideAndDontSave;
                
                // Store local transform
                Vector3      oPos  = m_Item.transform.localPosition;
                // Assigning transform.parent below keeps the world transform and rewrites the
                // local values, so the prefab's local position, rotation and scale are captured
                // first and written back afterwards.
                Quaternion   oRot  = m_Item.transform.localRotation;
                Vector3      oScale= m_Item.transform.localScale;
                
                // Set parent transform
                m_Item.transform.parent     = feed.gameObject.transform;
                
                // Restore local transform
                m_Item.transform.localPosition   = oPos;
                m_Item.transform.localRotation   = oRot;
                m_Item.transform.localScale      = oScale;

                // The label is looked up as a child named "Label" under the instantiated object;
                // without it m_Label stays null.
                GameObject labelObject = LucidStaticUtils.FindByAddress( m_Item, m_Item.name + "/Label" );
                if( labelObject != null )
                {
                    if( (m_Label = labelObject.GetComponent<UILabel>()) != null )
                    {
                        m_Label.text    = m_Info.LabelText;
                        // Colour follows the same rule as CurrencyType: the credit colour is used
                        // only when credit exceeds XP. Alpha starts at 0 so the label stays
                        // invisible until Update fades it in.
                        m_ActiveColor   = info.CreditValue > info.XPValue ? feed.m_CreditColor : feed.m_XPColor;

                        Color currentColour = m_ActiveColor;
                        currentColour.a     = 0.0f;
                        m_Label.color       = currentColour;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the instantiated object at once; UpdateItems calls this right before removing
        /// the entry from its list.
        /// </summary>
        public void Destroyed()
        {
            // Destroy ...
            GameObject.DestroyImmediate( m_Item );
        }

        /// <summary>
        /// Advances the entry's own timer, sets the label alpha for the current phase and returns
        /// false once all three phases have passed. With the defaults 0.25/1/1, alpha is 0.4 of the
        /// active colour's at 0.1 s and full from 0.25 to 1.25 s. It is 0.5 at 1.75 s, and from
        /// 2.25 s it is 0 and the entry reports finished.
        /// </summary>
        public bool Update()
        {
            m_Timer += Time.deltaTime;

            if( m_Timer < m_FadeInTime )                                            // FadeIn
            {
                float   t   = m_Timer / m_FadeInTime;

                Color   col = m_ActiveColor;
                col.a *= t;
                m_Label.color = col;
            }
            else if( m_Timer < m_FadeInTime + m_ActiveTime )                        // Active
            {
                m_Label.color = m_ActiveColor;
            }
            else if( m_Timer < m_FadeInTime + m_ActiveTime + m_FadeOutTime )        // FadeOut
            {
                // Falls from 1 to 0 across m_FadeOutTime, measured from the end of the active
                // phase.
                float   t   = 1.0f - ( ( m_Timer - ( m_FadeInTime + m_ActiveTime ) ) / m_FadeOutTime );

                Color   col = m_ActiveColor;
                col.a *= t;
                m_Label.color = col;
            }
            else                                                                    // End
            {
                Color currentColour = m_ActiveColor;
                currentColour.a     = 0.0f;
                m_Label.color       = currentColour;

                return false;
            }

            return true;
        }
    }

    #endregion // Definitions



    #region Parameters

    /// <summary>
    /// Vertical distance the existing items are pushed up before each new entry is created.
    /// </summary>
    public float                m_ItemHeight                                    = 20.0f;

    /// <summary>
    /// Duration of that push; items move at m_ItemHeight / m_MoveTime units per second, e.g. 20 /
    /// 0.5 = 40.
    /// </summary>
    public float                m_MoveTime                                      = 0.5f;

    /// <summary>
    /// Delay after creating an entry before the queue is processed again.
    /// </summary>
    public float                m_TimeBetweenItems                              = 0.5f;

    public float                m_ItemFadeInTime                                = 0.25f;

    public float                m_ItemActiveTime                                = 1.0f;

    public float                m_ItemFadeOutTime                               = 1.0f;

    public Color                m_CreditColor                                   = Color.white;

    public Color                m_XPColor                                       = Color.white;

    public Object               m_ItemPrefab                                    = null;

    public string               m_CreditSymbolKey                               = "CreditSymbol";

    public string               m_XPSymbolKey                                   = "XPSymbol";

    private string              m_CreditSymbol                                  = null;
    /// <summary>
    /// Localised from m_CreditSymbolKey on first use, and looked up again on each read while the
    /// result is null or empty.
    /// </summary>
    private string              CreditSymbol
    {
        get 
        {
            if( string.IsNullOrEmpty( m_CreditSymbol ) )
            {
                m_CreditSymbol      = Localization.Localize( m_CreditSymbolKey );
            }
            return m_CreditSymbol; 
        }
    }

    private string              m_XPSymbol                                      = null;
    /// <summary>
    /// Same lazy lookup as CreditSymbol, using m_XPSymbolKey.
    /// </summary>
    private string              XPSymbol
    {
        get 
        {
            if( string.IsNullOrEmpty( m_XPSymbol ) )
            {
                m_XPSymbol      = Localization.Localize( m_XPSymbolKey );
            }
            return m_XPSymbol; 
        }
    }

    public AudioClip            m_CreateAudioClip                               = null;

    public float                m_CreateAudioVolume                             = 1.0f;

    public float                m_CreateAudioPitch                              = 1.0f;

    /// <summary>
    /// When false, awards whose computed credit and XP are both zero are still applied but never
    /// queued for display.
    /// </summary>
    public bool                 m_ShowAwardsWithZeroPoints                      = false;

    /// <summary>
    /// Entries waiting to be shown; new awards merge into these, not into entries already on
    /// screen.
    /// </summary>
    private Queue<C_FeedAwardInfo>  m_Awards                                    = new Queue<C_FeedAwardInfo>();

    #endregion // Parameters



    #region Non-Public Instance Variables

    /// <summary>
    /// Local position every new entry is placed at; the stack grows from here.
    /// </summary>
    private Vector3                 m_StartingOffset                            = Vector3.zero;

    /// <summary>
    /// Entries on screen, oldest first; the last one is the newest.
    /// </summary>
    private List<C_FeedItem>        m_Items                                     = new List<C_FeedItem>();
    private static AwardFeed        m_Instance                                  = null;

    /// <summary>
    /// Set to m_TimeBetweenItems after each creation. ProcessNext runs only while this is at or
    /// below zero, and it keeps going negative during the upward move.
    /// </summary>
    private float                   m_ProcessTimer                              = 0.0f;

    /// <summary>
    /// Remaining time of the current upward move; zero or less means a move still has to be armed.
    /// </summary>
    private float                   m_ItemsMoveTime                             = 0.0f;
    /// <summary>
    /// True while the newest entry occupies the starting slot. That blocks creating another entry
    /// until the stack has moved up or that entry has expired.
    /// </summary>
    private bool                    m_bItemInStartingSlot                       = false;

    #endregion // Non-Public Instance Variables



    #region Properties
    
    /// <summary>
    /// Returns the instance set in Awake, or searches the scene for one if Awake has not run yet;
    /// null when no AwardFeed exists.
    /// </summary>
    public static AwardFeed instance
    {
        get 
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType(typeof(AwardFeed)) as AwardFeed;
            }
            
            return m_Instance; 
        }
    }

    #endregion // Properties



    private void Awake()
    {
        m_Instance  = this;
    }

    /// <summary>
    /// Runs over the definitions twice, credit first and then XP, so every definition yields a
    /// separate credit and XP award and all credit entries are queued ahead of XP ones. With
    /// confirmAward false the awards are shown without changing the player's credit or XP.
    /// </summary>
    public void AddAwards( List<C_AwardInfo.C_AwardDef> defs, float score, InspectableObjectInfo objectInfo, bool confirmAward = true )
    {
        // Do credit stuff first
        for( int currencyType = 0; currencyType < 2; ++currencyType )
        {
            // Iterate through all the defs, adding them to the award feed if necessary
            foreach( C_AwardInfo.C_AwardDef def in defs )
            {
                AddAward( def, score, objectInfo, currencyType, confirmAward );
            }
        }
    }

    /// <summary>
    /// Computes one currency's amount, optionally applies it to the player, then queues it for
    /// display or merges it into a waiting entry.
    /// </summary>
    private void AddAward( C_AwardInfo.C_AwardDef def, float score, InspectableObjectInfo objectInfo, int currencyType, bool confirmAward = true )
    {
        float   awardModifier   = C_AwardInfo.GetAwardModifier( def.m_Type );
        int     creditValue     = 0;
        int     xpValue         = 0;

        switch( currencyType )
        {
            // Rounded up, e.g. 10 credit points with score 0.75 and modifier 1.0 give ceil(7.5) =
            // 8. Only the chosen currency is set; the other stays 0.
            case 0:     creditValue  = Mathf.CeilToInt( def.m_CreditPoint  * score * awardModifier );             break;
            case 1:     xpValue      = Mathf.CeilToInt( def.m_XPPoint      * score * awardModifier );             break;
        }

        // Applied before the zero check, so confirming does not depend on whether the award is
        // displayed.
        if( confirmAward )
        {
            if( currencyType == 0 )     GameCredit.Instance.InGameCredit    += creditValue;
            else if( currencyType == 1 )PlayerLevel.Instance.XP             += xpValue;
        }

        if( m_ShowAwardsWithZeroPoints == false && 
            creditValue == 0 && 
            xpValue == 0 )
        {
            return;
        }

        // Create an award log and add it to the award queue
        C_FeedAwardInfo info = new C_FeedAwardInfo( def.m_Type, objectInfo, creditValue, xpValue );

        // A match needs the same type, currency and sub-award flag; only the queue is searched and
        // the first match wins.
        C_FeedAwardInfo duplicateInfo = FindDuplicateInfo(info);
        if( duplicateInfo == null )
        {
            // Only show unique awards
            m_Awards.Enqueue( info );
        }
        else
        {
            // Combining the award rewards with an existing award so we don't need to show them twice
            duplicateInfo.CombineWith( info );
        }
    }

    private C_FeedAwardInfo FindDuplicateInfo( C_FeedAwardInfo other )
    {
        foreach( C_FeedAwardInfo i in m_Awards )
        {
            if( i.Type == other.Type && i.CurrencyType == other.CurrencyType && i.IsSubAward == other.IsSubAward )
            {
                return i;
            }
        }

        return null;
    }

    /// <summary>
    /// Places a new entry at the starting slot, marks the slot as taken and plays the creation
    /// sound.
    /// </summary>
    private void CreateItem( C_FeedAwardInfo info )
    {
        C_FeedItem      item    = new C_FeedItem( info, this );
        item.localPosition      = m_StartingOffset;
                
        m_Items.Add( item );

        m_bItemInStartingSlot = true;

        // Play creation audio
        NGUITools.PlaySound( m_CreateAudioClip, m_CreateAudioVolume, m_CreateAudioPitch );
    }

    /// <summary>
    /// Offsets every live entry by dir in local space.
    /// </summary>
    private void MoveItems( Vector3 dir )
    {
        foreach( C_FeedItem item in m_Items )
        {
            item.localPosition = item.localPosition + dir;
        }
    }

    /// <summary>
    /// ProcessNext is called every frame while the timer is at or below zero, which covers both
    /// creating entries and animating the upward move. Item fades update every frame regardless.
    /// </summary>
    private void Update()
    {
        if( m_ProcessTimer <= 0.0f )
        {
            ProcessNext();
        }
        m_ProcessTimer -= Time.deltaTime;

        UpdateItems();
    }

    /// <summary>
    /// The index steps back after each removal so the following entry is not skipped; null entries
    /// are dropped as well.
    /// </summary>
    private void UpdateItems()
    {
        // Update and destroy old items
        for( int i = 0; i < m_Items.Count; ++i )
        {
            C_FeedItem      item    = m_Items[i];
            if( item == null || item.Update() == false )
            {
                if( item != null )
                {
                    item.Destroyed();
                }

                // Only the last entry can be in the starting slot, so removing it frees the slot
                // and the next award can be created without moving the stack.
                if( i == m_Items.Count - 1 )
                {
                    m_bItemInStartingSlot = false;
                }

                m_Items.RemoveAt( i );
                --i;

                continue;
            }
        }
    }

    /// <summary>
    /// Does nothing with an empty queue. With the slot taken, one frame arms a move of m_MoveTime,
    /// then later frames move the stack up until that time runs out, which frees the slot. With the
    /// slot free, it creates the next entry and restarts the spacing timer. With 0.5 s and 20
    /// units, about 0.5 s of frames shifts every item by about 20 units.
    /// </summary>
    private void ProcessNext()
    {
        if( m_Awards.Count > 0 )
        {
            if( m_bItemInStartingSlot == true )
            {
                // Animate upwards
                if( m_ItemsMoveTime > 0.0f )
                {
                    m_ItemsMoveTime = m_ItemsMoveTime - Time.deltaTime;
                    
                    Vector3 item_move = new Vector3( 0.0f, m_ItemHeight, 0.0f );
                    MoveItems( item_move * ( 1.0f / m_MoveTime ) * Time.deltaTime );
                    
                    // The slot counts as freed once the remaining move time reaches zero or less.
                    m_bItemInStartingSlot = ( m_ItemsMoveTime / m_MoveTime ) > 0.0f;
                }
                else
                {
                    m_ItemsMoveTime = m_MoveTime;
                }
            }
            else
            {
                // Create item
                C_FeedAwardInfo info = m_Awards.Dequeue();
                CreateItem( info );

                // Start timer, so the next one can be added ...
                m_ProcessTimer = m_TimeBetweenItems;
            }
        }
    }
}
