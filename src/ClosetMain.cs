/*
 * Runs the closet as a usable object in which dragging a ClosetItem onto it equips that item. The
 * static CategoryState selects which item type the closet shows. ClosetItem.Refresh reads
 * CategoryState, and changing it refreshes the shared content manager captured in Start. The
 * activation volume is enabled only between UsableStart and UsableQuit. Clicks on the clear and
 * reset buttons strip the outfit.
 */
using UnityEngine;

public class ClosetMain : UsableObjectMain
{
	public Collider m_ActivationVolume;

	static private ShopMain.ECategories m_CategoryState = ShopMain.ECategories.None;
	/// <summary>
	/// Setting the same category again does nothing, so the panel is not rebuilt needlessly.
	/// </summary>
	static public ShopMain.ECategories CategoryState
	{
		get { return m_CategoryState; }
		set
		{
			if (m_CategoryState != value) {
				m_CategoryState = value;
				RefreshContents();
			}
		}
	}

	/// <summary>
	/// Static so the static RefreshContents can reach it. Refreshing does nothing until Start has
	/// run.
	/// </summary>
	static private DragPanelContentManager m_ContentManager;

	private GameObject m_DragItem;

	public bool bDraggingItem
	{
		get { return m_DragItem != null; }
	}

	public override void			Start()
	{
		base.Start();
		m_ContentManager = gameObject.GetComponent<DragPanelContentManager>();

		if (m_ActivationVolume != null)
			m_ActivationVolume.enabled = false;
	}

	protected override bool		UsableStart()
	{
		if (!base.UsableStart())
			return false;

		RefreshContents();

		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = true;
		}
		else
		{
			Debug.LogError("Failed to find the Activation Volume for the closet; User will be unable to equip items.");
		}

		VOEventManager.PlayEvent("DressupStart", false, -1);
		return true;
	}

	protected override bool		UsableQuit()
	{
		if (!base.UsableQuit())
			return false;

		if (m_ActivationVolume != null)
			m_ActivationVolume.enabled = false;

		return true;
	}

	/// <summary>
	/// Remembers the pressed object until that same object is released. While it is held, OnClick
	/// ignores clicks.
	/// </summary>
	private void				OnPress(bool pressed)
	{
		GameObject hitObject = UICamera.lastHit.transform.gameObject;

		if (pressed)
		{
			m_DragItem = hitObject;
		}
		else if (m_DragItem == hitObject)
		{
			m_DragItem = null;
		}
	}

	private void				OnDrop(GameObject go)
	{
		ClosetItem ci = go.GetComponent<ClosetItem>();
		if (ci != null)
			ci.Equip();
	}

	static public void			RefreshContents()
	{
		if (m_ContentManager != null)
		{
			m_ContentManager.RefreshContent();
			m_ContentManager.RefreshDragPannel();
		}
	}

	public override void	OnClick()
	{
		if (bDraggingItem)
			return;

		base.OnClick();

		GameObject hit = UICamera.lastHit.transform.gameObject;

		switch (hit.name)
		{
		case "ResetButton":
			OnResetButtonClick();
			break;
		
		case "QuitButton":
			VOEventManager.PlayEvent("DressupExit", false, -1);
			break;

		default:
			break;
		}

		// Matches any name containing "ClearButton", so it also runs after the switch above.
		if (hit.name.Contains("ClearButton"))
			OnClearButtonClick();
	}

	private void				OnClearButtonClick()
	{
		DogDefinition dogDef = ClientManager.MainClient.gameObject.GetComponent<DogDefinition>();
		// Removes only the outfit in the selected category. The voice event and refresh happen
		// only when SetOutfit reports success.
		if (dogDef != null && dogDef.SetOutfit(null, CategoryState, false))
		{
			VOEventManager.PlayEvent("DressupRemove", false, -1);
			RefreshContents();
			dogDef.UpdateEarFix();
		}
	}

	private void				OnResetButtonClick()
	{
		DogDefinition dogDef = ClientManager.MainClient.gameObject.GetComponent<DogDefinition>();
		if (dogDef != null)
		{
			// Unlike clear, reset plays the voice event and refreshes whatever SetOutfit returns.
			dogDef.ClearOutfit();
			dogDef.SetOutfit(null, CategoryState, false);
			VOEventManager.PlayEvent("DressupRemove", false, -1);
			RefreshContents();
		}
	}
}
