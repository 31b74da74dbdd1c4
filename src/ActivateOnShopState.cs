/*
 * Shows or hides its GameObject as the shop state changes. Start registers it with ShopMain and
 * OnDestroy removes it. Each function or category change recomputes one flag, then the object is
 * set active only when both flags hold, flipped if Inverse is set.
 */
using UnityEngine;

/// <summary>
/// Generic script for setting if an object should be active or not for a given state
/// </summary>
public class ActivateOnShopState : MonoBehaviour, IShopStateChangeListener {
	public bool Inverse = false;
	public ShopMain.EFunctions m_FunctionState;
	public ShopMain.ECategories m_CategoryState;
	
	/// <summary>
	/// Both start true, so until the first change of one kind arrives, only the other kind decides.
	/// </summary>
	private bool m_ActiveByFunction = true;
	private bool m_ActiveByCategory = true;
	
	
	public void Start() {
		ShopMain.AddStateChangeListener(this);
	}

	public void OnDestroy() {
		ShopMain.RemoveStateChangeListener(this);
	}
	
	public void OnShopFunctionChange(ShopMain.EFunctions toState) {
		// None never matches and Any matches every state.
		m_ActiveByFunction = m_FunctionState != ShopMain.EFunctions.None &&
			 (m_FunctionState == ShopMain.EFunctions.Any ||
			 m_FunctionState == toState);
		
		bool active = m_ActiveByFunction && m_ActiveByCategory;
		if (Inverse) active = !active;
		gameObject.SetActive(active);
	}
	
	public void OnShopCategoryChange(ShopMain.ECategories toState) {
		m_ActiveByCategory = m_CategoryState != ShopMain.ECategories.None &&
			 (m_CategoryState == ShopMain.ECategories.Any ||
			 m_CategoryState == toState);
		
		bool active = m_ActiveByFunction && m_ActiveByCategory;
		if (Inverse) active = !active;
		gameObject.SetActive(active);
	}
}
