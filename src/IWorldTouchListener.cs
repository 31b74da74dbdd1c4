/// <summary>
/// Callback contract that receives an extended touch together with a collider.
/// </summary>
public interface IWorldTouchListener
{
    void OnWorldTouch(MobileInput.C_TouchExtended exTouch, UnityEngine.Collider col);
}
