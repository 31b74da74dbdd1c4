/*
 * Relays the drag, swipe and touch messages that MobileInput sends to this GameObject on to
 * another GameObject, each kind only when its forward flag is set. The target is chosen on every
 * message: a linked GameObject, the main client or the active inspectable object. Serialize and
 * DeSerialize store the target type and flags, and for a linked target either how many levels up
 * the parent chain it sits or its name, so the link can be rebuilt after loading.
 */
using SimpleJSON;
using UnityEngine;

public class TouchForwardEvent : CollisionCAndPComponent
{
    public enum ETargetType
    {
        Linked,
        MainClient,
        ActiveInfo,
    }

    public ETargetType m_TargetType = ETargetType.Linked;
    public GameObject m_LinkedTarget;
    public bool m_ForwardOnDrag;
    public bool m_ForwardOnSwipe;
    public bool m_ForwardOnTouch;

    /// <summary>
    /// Linked, and any value without a case, yields m_LinkedTarget, which may be null; the other
    /// two cases read static managers on each call.
    /// </summary>
    private GameObject GetTarget()
    {
        switch( m_TargetType )
        {
            case ETargetType.ActiveInfo:
                return InspectableObjectManager.ActiveInfo.gameObject;

            case ETargetType.MainClient:
                return ClientManager.MainClient.gameObject;
        }

        return m_LinkedTarget;
    }

    void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {
        GameObject target = GetTarget();
        if( m_ForwardOnDrag && target != null )
        {
            // Forwards the same touch object under the same message name, so the target handles it
            // as if MobileInput had sent it.
            target.SendMessage(MobileInput.m_kDrag_MSG_NAME, exTouch, SendMessageOptions.DontRequireReceiver);
        }
    }

    void MESSAGE_OnSwipe(Vector2 inSwipeVec)
    {
        GameObject target = GetTarget();
        if( m_ForwardOnSwipe && target != null )
        {
            target.SendMessage(MobileInput.m_kSWIPE_MSG_NAME, inSwipeVec, SendMessageOptions.DontRequireReceiver);
        }
    }

    void MESSAGE_OnTouch()
    {
        GameObject target = GetTarget();
        if( m_ForwardOnTouch && target != null )
        {
            target.SendMessage(MobileInput.m_kTOUCH_MSG_NAME, SendMessageOptions.DontRequireReceiver);
        }
    }

    #region ICAndPData overrides
    public override JSONNode Serialize()
    {
        JSONNode classNode = new JSONClass();

        JSONNode node = null;

        // Store target type
        node = new JSONData((int)m_TargetType);
        // Stored as the enum's integer value, so reordering ETargetType changes what saved data
        // means.
        classNode.Add("m_TargetType", node);

        // If target is linked get name
        if( m_TargetType == ETargetType.Linked && m_LinkedTarget != null )
        {
            node = new JSONData(LucidStaticUtils.GetGameObjectPath(m_LinkedTarget));

            int count = 1;
            bool bFound = false;
            // Find this object's parent count (if this gameobject is a parent of the target name)
            for( Transform parent = transform.parent; parent != null; parent = parent.parent )
            {
                if( parent.gameObject == m_LinkedTarget )
                {
                    bFound = true;
                    break;
                }

                count++;
            }

            // An ancestor is saved as a depth, and any other object only by its name.
            if( bFound )
            {
                // Write how many deep the name lives
                node = new JSONData(count);
                classNode.Add("m_TargetParentCount", node);
            }
            else
            {
                // Write name
                node = new JSONData(m_LinkedTarget.name);
                classNode.Add("m_TargetName", node);
            }
        }

        node = new JSONData(m_ForwardOnDrag);
        classNode.Add("m_ForwardOnDrag", node);

        node = new JSONData(m_ForwardOnSwipe);
        classNode.Add("m_ForwardOnSwipe", node);

        node = new JSONData(m_ForwardOnTouch);
        classNode.Add("m_ForwardOnTouch", node);

        return classNode;
    }

    public override void DeSerialize(JSONNode node)
    {
        if( node == null )
        {
            return;
        }

        JSONNode childNode = node["m_TargetType"];
        m_TargetType = (ETargetType)childNode.AsInt;

        if( m_TargetType == ETargetType.Linked )
        {
            childNode = node["m_TargetName"];
            // A stored name takes priority over a parent count; with neither present,
            // m_LinkedTarget keeps its current value.
            if( childNode == null ) // Use names first, otherwise use the parent count
            {
                childNode = node["m_TargetParentCount"];
                if( childNode != null )
                {
                    int parentCount = childNode.AsInt;

                    int count = 1;
                    Transform parent = transform.parent;
                    // Walks up parentCount levels, e.g. 2 stops at the grandparent; a count deeper
                    // than the hierarchy, or zero or less, ends with parent null and clears the
                    // link.
                    while( parent != null )
                    {
                        if( count == parentCount )
                        {
                            break;
                        }

                        parent = parent.parent;
                        count++;
                    }

                    m_LinkedTarget = parent != null ? parent.gameObject : null;
                }
            }
            else
            {
                // Looks the saved name up with GameObject.Find, which returns null when no active
                // object has that name.
                m_LinkedTarget = GameObject.Find(childNode.Value);
            }
        }

        m_ForwardOnDrag = node["m_ForwardOnDrag"].AsBool;
        m_ForwardOnSwipe = node["m_ForwardOnSwipe"].AsBool;
        m_ForwardOnTouch = node["m_ForwardOnTouch"].AsBool;
    }
    #endregion
}
