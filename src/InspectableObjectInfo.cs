/*
 * Runs an upgradable scene object whose Objects list holds one GameObject per level. Only the
 * GameObject for the current Level is shown. The level is saved in PlayerPrefs under the object's
 * name, so Load and Save tie it to progress. Update, which also runs in edit mode, clamps Level
 * and swaps the shown object whenever it differs from m_PreLevel. UI clicks drive the upgrade
 * flow, which spends GameCredit and advances Level. While playing, each instance registers with
 * InspectableObjectManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class InspectableObjectInfo : SerializableObject
{
	private string m_kSaveLevelKey = "Level";

	[Serializable]
	public class ObjectData
	{
		public GameObject m_Object;
		public int m_Cost;
		public float m_AwardModifier;

		public ObjectData(GameObject go, int cost, float awardModifier)
		{
			m_Object = go;
			m_Cost = cost;
			m_AwardModifier = awardModifier;
		}
	}

	public string m_EnsureUpgradeGUI = "EnsureUpgrade";
	public string m_DeniedUpgradeGUI = "DeniedUpgrade";

	public List<ObjectData> Objects = new List<ObjectData>();
	public bool m_SetActiveOnTouch = true;
	public InspectableObjectIcon m_GUIIcon;

	public AudioClip m_RefusalAudioClip;
	public AudioClip m_SuccessAudioClip;
	public AudioClip m_FailAudioClip;

	public float	m_Volume	= 1.0f;
	public float	m_Pitch		= 1.0f;

	public virtual string GameKey
	{
		get { return gameObject.name; }
	}

	public string SaveKey
	{
		 get { return gameObject.name; }
	}

	[SerializeField]
	private int m_Level;
	/// <summary>
	/// Gives -1 when the list is empty.
	/// </summary>
	public int LevelMax
	{
		 get { return Objects.Count - 1; }
	}

	/// <summary>
	/// Saves only on a real change. Setting Level does not swap objects; Update does that later.
	/// </summary>
	public int Level
	{
		get { return m_Level; }
		set
		{
			if (m_Level != value)
			{
				m_Level = value;
				Save();
			}
		}
	}

	public float AwardModifier 
	{ 
		get { return Level != -1 ? Objects[Level].m_AwardModifier : -1.0f; } 
	}
	
	/// <summary>
	/// With three objects, level 0 gives 1 and level 2 gives -1 because 3 is not less than the
	/// count.
	/// </summary>
	public int NextLevel
	{
		get { return Level + 1 < Objects.Count ? Level + 1 : -1; }
	}
	
	public int		NextLevelCost
	{
		get { return NextLevel != -1 ? Objects[NextLevel].m_Cost : -1; }
	}

	/// <summary>
	/// Always false at the top level, and compared against the target in-game credit.
	/// </summary>
	public bool bCanAffordNextItem
	{
		get
		{
			if (NextLevelCost == -1)
				return false;
			return GameCredit.Instance.InGameCredit >= NextLevelCost;
		}
	}

	public bool bHasNextLevel
	{
		get { return NextLevel != -1; }
	}
	
	public GameObject ActiveObject
	{
		get { return Objects[Level].m_Object; }
	}
	
	public virtual void SetActive()
	{
		InspectableObjectManager.ActiveInfo = this;
	}
	
	protected bool m_bLocalisedTitle;
	protected string m_LocalisedTitle = string.Empty;
	/// <summary>
	/// Looked up once as GameKey plus "Title" and cached; pass true to look it up again, for
	/// example after a language change. The description and instructions lookups below follow the
	/// same pattern.
	/// </summary>
	public string LocalisedTitle(bool relocalise = false)
	{
		if (relocalise || !m_bLocalisedTitle)
		{
			m_LocalisedTitle = Localization.Localize(GameKey + "Title");
			m_bLocalisedTitle = true;
		}
		return m_LocalisedTitle;
	}

	protected bool m_bLocalisedDescription;
	protected string m_LocalisedDescription = string.Empty;
	public string LocalisedDescription(bool relocalise = false)
	{
		if (relocalise || !m_bLocalisedDescription)
		{
			m_LocalisedDescription = Localization.Localize(GameKey + "Description");
			m_bLocalisedDescription = true;
		}
		return m_LocalisedDescription;
	}

	protected bool m_bLocalisedInstructions;
	protected string m_LocalisedInstructions = string.Empty;
	public string LocalisedInstructions(bool relocalise = false)
	{
		if (relocalise || !m_bLocalisedInstructions)
		{
			m_LocalisedInstructions = Localization.Localize(GameKey + "Instructions");
			m_bLocalisedInstructions = true;
		}
		return m_LocalisedInstructions;
	}

	/// <summary>
	/// The icon is told the result either way. A refusal stops here. Otherwise the object becomes
	/// the active info only when it has no OTS_SetGUIGroupAndCameraTarget component.
	/// </summary>
	public virtual void MESSAGE_OnTouch()
	{
		if (!m_SetActiveOnTouch)
			return;

		bool isActivatable = IsActivatable();

		if (m_GUIIcon != null)
		{
			m_GUIIcon.SendMessage("OnInspectableObjectTouched", isActivatable, SendMessageOptions.DontRequireReceiver);
		}

		if (!isActivatable)
		{
			OnRefusal();
			return;
		}

		OTS_SetGUIGroupAndCameraTarget camTarget = gameObject.GetComponent<OTS_SetGUIGroupAndCameraTarget>();
		if (camTarget == null)
			SetActive();
	}

	public virtual void OnClick()
	{
		GameObject hit = UICamera.lastHit.transform.gameObject;

		CameraTargetController camController = Camera.main.GetComponent<CameraTargetController>();
		// Clicks are ignored while the camera is moving between targets.
		if (camController.bIsTransitioning)
			return;

		switch (hit.name)
		{
		case "BackButton":
			OnBackButtonClick();
			break;

		case "UpgradeButton":
			OnUpgradeButtonClick();
			break;
		
		case "ConfirmUpgradeButton":
			OnConfirmUpgradeButtonClick();
			break;
		
		case "CancelUpgradeButton":
			OnCancelUpgradeButtonClick();
			break;

		default:
			break;
		}
	}

	public virtual void OnPress(bool isPressed)
	{

	}
	
	public void Awake()
	{
		Load();	
	}
	
	protected virtual void Start()
	{
		OTS_SetGUIGroupAndCameraTarget camTarget = gameObject.GetComponent<OTS_SetGUIGroupAndCameraTarget>();
		if (camTarget != null && camTarget.m_Target == null && gameObject.collider != null)
		{
			Debug.LogError("The InspectableObjectInfo game object, '" + gameObject.name + "', has a OTS_SetGUIGroupAndCameraTarget component with no target; this will cause run time erros. Please remove the InspectableObjectInfo component or set a CameraTarget to the variable 'Target' in the OTS_SetGUIGroupAndCameraTarget Component");
		}

		if (Application.isPlaying)
		{
			InspectableObjectManager.instance.Monitor(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (Application.isPlaying && InspectableObjectManager.instance != null)
		{
			InspectableObjectManager.instance.UnMonitor(this);
		}
	}

	private int m_PreLevel;
	/// <summary>
	/// An empty list forces level 0. Otherwise a level out of range is clamped, which also saves
	/// it, and any change from m_PreLevel activates the matching object.
	/// </summary>
	public void Update()
	{
		// Update the objects being shown
		if (Objects.Count == 0)
		{
			Level = m_PreLevel = 0;
		}
		else
		{
			Level = Mathf.Clamp(Level, 0, Objects.Count-1);
			
			if (Level != m_PreLevel)
			{
				SetLevel(Level);
				m_PreLevel = Level;
			}
		}
	}

	/// <summary>
	/// Out-of-range levels are ignored. With bsDisableAllOthers every other object is turned off;
	/// otherwise only the previously shown one is.
	/// </summary>
	public void SetLevel(int level, bool bsDisableAllOthers = false)
	{
		if (-1 < level && level < Objects.Count)
		{
			// Deactivate previous level
			if (bsDisableAllOthers)
			{
				for (int i = 0; i < Objects.Count; ++i)
				{
					if (i != level)
						Objects[i].m_Object.SetActive(false);
				}
			}
			else if (-1 < m_PreLevel && m_PreLevel < Objects.Count)
			{
				Objects[m_PreLevel].m_Object.SetActive(false);
			}

			// Activate new level
			Objects[level].m_Object.SetActive(true);
			Level = level;
			InspectableObjectManager.MakeIOIMonitorDataDirty();
		}
	}
	
	/// <summary>
	/// Sets the field directly, so nothing is saved here. Update sees the new level differs from
	/// m_PreLevel and swaps the shown object.
	/// </summary>
	public override void RevertSave()
	{
		PlayerPrefs.DeleteKey(SaveKey + m_kSaveLevelKey);
		m_Level = 0;
	}
	
	/// <summary>
	/// The key is the object's name followed by "Level".
	/// </summary>
	public override void Save()
	{
		PlayerPrefs.SetInt(SaveKey + m_kSaveLevelKey, Level);
	}
	
	public override void Load()
	{
		// Falls back to the serialized level. Then it shows only that object and syncs m_PreLevel
		// so Update does not switch again.
		m_Level = PlayerPrefs.GetInt(SaveKey + m_kSaveLevelKey, Level);
		SetLevel(Level, true);
		m_PreLevel = Level;
	}

	// UI methods
	protected virtual void OnBackButtonClick()
	{
		CameraTargetController camController = Camera.main.GetComponent<CameraTargetController>();
		if (camController != null)
		{
			// The GUI returns to the "Roaming" group only if the camera accepted the move back.
			if (camController.QueuePreviousTarget(CameraTargetController.ETransitionType.ETT_Lerp))
			{
				GUIController.SwitchToGroup("Roaming");
			}
		}
	}

	private void OnUpgradeButtonClick()
	{
		if (bCanAffordNextItem)
		{
			NGUITools.PlaySound(m_SuccessAudioClip, m_Volume, m_Pitch);
			GUIController.SwitchToGroup(m_EnsureUpgradeGUI);
		}
		else
		{
			NGUITools.PlaySound(m_FailAudioClip, m_Volume, m_Pitch);
			GUIController.SwitchToGroup(m_DeniedUpgradeGUI);
			VOEventManager.PlayEvent("ObjectUpgradeFailed", false, -1);
		}
	}

	private void OnConfirmUpgradeButtonClick()
	{
		if (BuyNextUpgrade())
		{
			GUIController.SwitchToPreviousGroup();
		}
		else
		{
			Debug.LogError("Confirmed an upgrade without sufficient funds");
		}
	}

	private void OnCancelUpgradeButtonClick()
	{
		GUIController.SwitchToPreviousGroup();
	}

	/// <summary>
	/// The cost is taken before Level changes because NextLevelCost depends on Level. At level 0
	/// with a next cost of 50 and credit 80, credit becomes 30 and level becomes 1. Update then
	/// shows the new object.
	/// </summary>
	private bool BuyNextUpgrade()
	{
		if (!bCanAffordNextItem)
			return false;

		GameCredit.Instance.InGameCredit -= NextLevelCost;
		Level = NextLevel;
		InspectableObjectManager.MakeIOIMonitorDataDirty();
		VOEventManager.PlayEvent("ObjectUpgraded", false, -1);
		InspectableObjectManager.instance.LocaliseActiveInfo();
		
		return true;
	}

	/// <summary>
	/// The base always allows activation; MESSAGE_OnTouch calls OnRefusal whenever this returns
	/// false.
	/// </summary>
	public virtual bool IsActivatable()
	{
		return true;
	}

	protected virtual void OnRefusal()
	{
		Shake.Play(Camera.main.gameObject);
		NGUITools.PlaySound(m_RefusalAudioClip, 10.0f);
	}
}
