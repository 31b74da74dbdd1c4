/*
 * Describes how strongly a voice-over event should be weighted: a UID, a base weight, and an
 * optional modifier that scales the weight from the main client's chore state or from game counts.
 * ModifiedWeight multiplies the weight by GetModifierValue, which gives a factor in 0..1 that can
 * be inverted. The Editor subclass is the serializable form set up in the inspector.
 * VOEventActivator assigns its owner at runtime, and its name falls back to a stored string when
 * no owner is set.
 */
using UnityEngine;

public class C_VOEventPriority
{
    public enum EModifierType
    {
        None = 0,
        Chore_Bathing,
        Chore_Brushing,
        Chore_Toileting,
        Chore_Feeding,
        HasUpgradableItems,
        HasPurchasableShopItems
    };

    ////////////////////////////////

    public string m_UID = string.Empty;
    public int m_Weight = 1;
    public EModifierType m_ModifierType = EModifierType.None;
    /// <summary>
    /// When true, the modifier factor is used as 1 minus its value, so the event favours the
    /// opposite condition.
    /// </summary>
    public bool m_InverseModifier = false;

    protected Object m_Owner = null;

    ////////////////////////////////

    public C_VOEventPriority(string uid, int weight, Object owner, EModifierType modifierType = EModifierType.None, bool inverseModifier = false)
    {
        m_UID = uid;
        m_Weight = weight;
        m_Owner = owner;
        m_ModifierType = modifierType;
        m_InverseModifier = inverseModifier;
    }

    ////////////////////////////////

    public virtual string OwnerName
    {
        get { return m_Owner.name; }
    }

    ////////////////////////////////

    public virtual float ModifiedWeight
    {
        // Example: weight 4 with a chore value of 0.3 gives 1.2, or 2.8 when inverted.
        get { return m_Weight * GetModifierValue(m_ModifierType, m_InverseModifier); }
    }

    ////////////////////////////////

    public static float GetModifierValue(EModifierType modifierType, bool inverse = false)
    {
        float value = 0.0f;

        // None always gives 1, so the base weight is used unchanged and inverse is ignored.
        if(modifierType == EModifierType.None)
        {
            value = 1.0f;
        }
        else
        {
            bool mod_restricted = false;

            if(ClientManager.HasMainClient)
            {
                Client.C_Profile profile = ClientManager.MainClient.Profile;
                switch(modifierType)
                {
                case EModifierType.Chore_Bathing:
                case EModifierType.Chore_Brushing:
                case EModifierType.Chore_Toileting:
                case EModifierType.Chore_Feeding:
                    {
                        bool chore_refused = false;
                        bool allowance_refused = false;
                        // Chore values are clamped into 0..1 before any inversion, so a value of
                        // 1.5 acts as 1 and inverts to 0.
                        value = Mathf.Clamp01(profile.GetChoreValue(ModToChoreType(modifierType), out chore_refused));
                        // The allowance value is discarded; only its refused flag counts.
                        Mathf.Clamp01(profile.GetAllowanceValue(ModToChoreType(modifierType), out allowance_refused));

                        // If the profile reports the chore or its allowance as refused, the weight
                        // is forced to 0, and inverse does not apply.
                        mod_restricted = chore_refused || allowance_refused;
                    }
                    break;
                case EModifierType.HasUpgradableItems:
                    {
                        // value = 1.0f if above the limit - 0.0f if below
                        value = InspectableObjectManager.NoOfUncompleteUpgrades > 0 ? 1.0f : 0.0f;
                    }
                    break;
                case EModifierType.HasPurchasableShopItems:
                    {
                        value = ShopMain.instance.NoOfPurchasableItems > 0 ? 1.0f : 0.0f;
                    }
                    break;
                case EModifierType.None:
                default:
                    break;
                }
            }
            else
            {
                // Without a main client the factor is 0, but inverse still applies below and turns
                // it into 1.
                Debug.LogWarning("Attempted to get a VOEvent modifier value without present main client.");
                value = 0.0f;
            }

            if(mod_restricted)
            {
                value = 0.0f;
            }
            else
            {
                value = inverse ? (1.0f - value) : value;
            }
        }
        
        return value;
    }
    
    public static ChoreObjectInfo.EChoreType ModToChoreType(EModifierType modType)
    {
        switch(modType)
        {
        case EModifierType.Chore_Bathing:
            return ChoreObjectInfo.EChoreType.Bathing;
        case EModifierType.Chore_Brushing:
            return ChoreObjectInfo.EChoreType.Brushing;
        case EModifierType.Chore_Feeding:
            return ChoreObjectInfo.EChoreType.Feeding;
        case EModifierType.Chore_Toileting:
            return ChoreObjectInfo.EChoreType.Toileting;
        default:
            break;
        }

        // Max is returned for every modifier that is not a chore.
        return ChoreObjectInfo.EChoreType.Max;
    }
}

[System.Serializable]
public class C_VOEventPriority_Editor : C_VOEventPriority
{
    /// <summary>
    /// Parameterless constructor for serialization; it starts with UID "default", weight 0 and no
    /// owner.
    /// </summary>
    public C_VOEventPriority_Editor() : base("default", 0, null) {}

    ////////////////////////////////

    public override string OwnerName
    {
        // The != check uses Unity's object comparison, so a destroyed owner also falls back to the
        // stored name.
        get { return m_Owner != null ? m_Owner.name : m_OwnerName; }
    }

    ////////////////////////////////

    public void SetOwner(Object owner)
    {
        m_Owner = owner;
    }

    //------------------------------

    public void SetOwnerName(string name)
    {
        m_OwnerName = name;
    }

    ////////////////////////////////

    private string m_OwnerName = "EDITOR-NULL";
}
