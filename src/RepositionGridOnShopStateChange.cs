/*
 * Keeps the UIGrid on this game object laid out whenever the shop's function or category changes.
 * Start caches the grid, the first Update registers this component with ShopMain once, each change
 * callback calls Reposition, and OnDestroy unregisters only if registration happened.
 */
using UnityEngine;

public class RepositionGridOnShopStateChange : MonoBehaviour, IShopStateChangeListener 
{
    private UIGrid m_Grid = null;
    private bool m_AddedListener = false;

    // Use this for initialization
    public void Start()
    {
        m_Grid = gameObject.GetComponent<UIGrid>();
        if (m_Grid == null)
        {
            Debug.LogError("Cannot use RepositionGridOnShopStateChange on a game object without a UIGrid component");
            return;
        }
    }

    public void Update()
    {
        if (!m_AddedListener)
        {
            ShopMain.AddStateChangeListener(this);
            m_AddedListener = true;
        }
    }

    public void OnDestroy()
    {
        if (m_AddedListener)
        {
            ShopMain.RemoveStateChangeListener(this);
            m_AddedListener = false;
        }
    }

    public void OnShopFunctionChange(ShopMain.EFunctions toState)
    {
        m_Grid.Reposition();
    }

    public void OnShopCategoryChange(ShopMain.ECategories toState)
    {
        m_Grid.Reposition();
    }
}
