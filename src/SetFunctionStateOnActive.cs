/*
 * OnActivate sets ShopMain's function state to the configured State.
 */
using UnityEngine;

public class SetFunctionStateOnActive : MonoBehaviour 
{
    public ShopMain.EFunctions State = ShopMain.EFunctions.None;

    public void OnActivate()
    {
        ShopMain.FunctionState = State;
    }
}
