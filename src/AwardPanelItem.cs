/*
 * Shows one award in the results panel and provides the outline highlight that AwardPanel
 * animates. FadeInStart turns the outline on at zero alpha, UpdateFadeIn and UpdateFadeOut set its
 * alpha, and FadeOutFinish turns it off. The nested C_PanelAwardInfo holds the award's values and
 * label and, after Initialise, refers back to the item displaying it.
 */
using UnityEngine;

public class AwardPanelItem : MonoBehaviour
{
    #region Nested Classes

    public class C_PanelAwardInfo : C_AwardInfo
    {
        public AwardPanelItem       Item                            { get; set; }

        public C_PanelAwardInfo(EAwardType type, InspectableObjectInfo objectInfo, int credit, int xp)
            : base (type, objectInfo, credit, xp)
        {
        }

        /// <summary>
        /// Builds a panel-specific localisation key from the type. Item and Challenge keys are
        /// prefixed with the object's GameKey, or with "NULL" when there is no object info. No
        /// amount is inserted into this label.
        /// </summary>
        protected override void ConfigureLabel()
        {
            string labelKey = string.Empty;
            switch( Type )
            {
                case EAwardType.ClientHappiness:  labelKey = "HappinessPanelAward";                               break;
                case EAwardType.Parlour:          labelKey = "ParlourPanelAward";                                 break;
                case EAwardType.Item:             labelKey = ( ObjectInfo != null ? ObjectInfo.GameKey : "NULL" ) + "ItemPanelAward"; break;
                case EAwardType.Challenge:        labelKey = ( ObjectInfo != null ? ObjectInfo.GameKey : "NULL" ) + "PanelAward"; break;
                default:                          labelKey = string.Empty;                                        break;
            }
            
            // Localise
            LabelText = Localization.Localize( labelKey );
        }
    }

    #endregion // Nested Classes



    #region Parameters
    
    public UILabel              m_Label                     = null;

    public Color                m_OutlineColor              = Color.white;

    public Vector2              m_OutLineDistance           = new Vector2( 2.0f, 2.0f );

    #endregion // Parameters



    #region Properties
    
    public C_PanelAwardInfo Info                            { get; private set; }
    
    #endregion // Properties



    /// <summary>
    /// Links award and item both ways and shows the award's label; AwardPanel reaches this item
    /// through Info.Item during the animation.
    /// </summary>
    public void Initialise( C_PanelAwardInfo info )
    {
        Info            = info;
        Info.Item       = this;

        if( m_Label != null )
        {
            m_Label.text    = Info.LabelText;
        }
    }

    public void FadeInStart()
    {
        if( m_Label != null )
        {
            // Label fade setup
            m_Label.effectStyle = UILabel.Effect.Outline;
            m_Label.effectDistance = m_OutLineDistance;
            
            Color outColor = m_OutlineColor;
            outColor.a = 0.0f;

            m_Label.effectColor = outColor;
        }
    }

    /// <summary>
    /// t is the outline alpha, rising from 0 to 1 over the fade-in phase.
    /// </summary>
    public void UpdateFadeIn( float t )
    {
        if( m_Label != null )
        {
            // Label colour fade
            Color outColor = m_OutlineColor;
            outColor.a = t;

            m_Label.effectColor = outColor;
        }
    }

    public void UpdateAwarding( float t )
    {

    }

    public void UpdateFadeOut( float t )
    {
        if( m_Label != null )
        {
            // Label colour fade
            Color outColor = m_OutlineColor;
            outColor.a = t;

            m_Label.effectColor = outColor;
        }
    }

    public void FadeOutFinish()
    {
        if( m_Label != null )
        {
            // Label Fade reset
            m_Label.effectStyle = UILabel.Effect.None;
        }
    }
}
