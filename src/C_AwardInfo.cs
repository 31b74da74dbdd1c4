/*
 * Base record for one award: its type, related object info, credit and XP amounts, and a localised
 * label that each subclass builds in ConfigureLabel. The label is produced in the constructor and
 * again whenever CombineWith merges another award's amounts in. GetAwardModifier supplies the
 * per-type multiplier that award amounts are scaled by.
 */
using UnityEngine;

public abstract class C_AwardInfo
{
    public enum EAwardType
    {
        Parlour = 0,
        ClientHappiness,
        Item,
        Challenge,

        Max
    }



    [System.Serializable]
    public class C_AwardDef
    {
        public EAwardType   m_Type;

        /// <summary>
        /// Stored as floats so they can be scaled by score and modifier before rounding.
        /// </summary>
        public float        m_CreditPoint;
        public float        m_XPPoint;

        public C_AwardDef( EAwardType type, int creditPoint, int xpPoint )
        {
            m_Type          = type;

            m_CreditPoint   = creditPoint;
            m_XPPoint       = xpPoint;
        }
    }



    /// <summary>
    /// ConfigureLabel runs here, before any subclass constructor body, so overrides can rely only
    /// on values already set at this point.
    /// </summary>
    public C_AwardInfo( EAwardType type, InspectableObjectInfo objectInfo, int credit, int xp)
    {
        Type = type;
        ObjectInfo = objectInfo;
        CreditValue = credit;
        XPValue = xp;

        ConfigureLabel();
    }

    public EAwardType Type
    {
        get;
        protected set;
    }

    public InspectableObjectInfo ObjectInfo
    {
        get;
        protected set;
    }

    public int CreditValue
    {
        get;
        protected set;
    }

    public int XPValue
    {
        get;
        protected set;
    }

    public string LabelText
    {
        get; 
        protected set;
    }

    protected abstract void ConfigureLabel();

    public void CombineWith(C_AwardInfo other)
    {
        CreditValue += other.CreditValue;
        XPValue += other.XPValue;

        ConfigureLabel();
    }

    /// <summary>
    /// Challenge uses 1. Item uses 0 when no object is active, which makes its amounts 0. Any other
    /// value, such as Max, also gives 0.
    /// </summary>
    public static float GetAwardModifier( EAwardType type )
    {
        switch( type )
        {
            case EAwardType.ClientHappiness:    return ClientManager.MainClient.Profile.GetHappiness( true );
            case EAwardType.Parlour:            return InspectableObjectManager.AverageAwardModifier * InspectableObjectManager.ParlourModifier;
            case EAwardType.Item:               return InspectableObjectManager.ActiveInfo != null ? InspectableObjectManager.ActiveInfo.AwardModifier : 0.0f;
            case EAwardType.Challenge:          return 1.0f;
        }

        return 0.0f;
    }
}
