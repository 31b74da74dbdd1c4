/*
 * Base for components that save and restore their settings as JSON nodes.
 */
using UnityEngine;
using SimpleJSON;

public abstract class CollisionCAndPComponent : MonoBehaviour
{
    #region ICAndPData
    public abstract JSONNode Serialize();
    public abstract void DeSerialize(JSONNode node);
    #endregion
}
