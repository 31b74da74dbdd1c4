/*
 * On OnActivate, copies State into the category of ShopMain, ClosetMain or both, as the two flags
 * select; with neither flag set nothing changes.
 */
using UnityEngine;

public class SetCategoryStateOnActive : MonoBehaviour 
{
    public bool InShop = false;
    public bool InCloset = false;
    public ShopMain.ECategories State = ShopMain.ECategories.None;

    public void OnActivate()
    {
        if (InShop)
        {
            ShopMain.CategoryState = State;
        }

        if (InCloset)
        {
            ClosetMain.CategoryState = State;
        }
    }
}
