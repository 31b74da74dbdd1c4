/*
 * Callback contract for being told the shop's new function or new category.
 */
using UnityEngine;

public interface IShopStateChangeListener
{
    void OnShopFunctionChange(ShopMain.EFunctions toState);
    void OnShopCategoryChange(ShopMain.ECategories toState);
}
