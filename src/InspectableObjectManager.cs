using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the inspectable objects of the scene and the one being inspected (ActiveInfo). It works
/// out figures over all of them (mean award modifier, upgrades left), fills the active info's refs
/// for GUI labels, and hands the GUI button clicks and presses it receives on to the active info.
/// Like the other managers it lives on the main camera unless the scene places it.
/// </summary>
public class InspectableObjectManager : MonoBehaviour
{
	public enum eGameInfoDataType
	{
		Title,
		Description,
		Instructions,
		Level,
		NextLevelCost,
		HighScore,
		BestRound
	}

	/// <summary>
	/// Multiplies the mean award modifier in the parlour award.
	/// </summary>
	public float m_ParlourModifier = 1.0f;

	/// <summary>
	/// A refused mini game plays this followed by the chore the dog wants, e.g.
	/// "MinigameRefusedBathing".
	/// </summary>
	public string m_MiniGameRefusalVOPrefix = "MinigameRefused";

	private static InspectableObjectManager m_Instance;
	private static InspectableObjectInfo m_ActiveInfo;

	/// <summary>
	/// Static so objects can mark the figures stale before any manager exists.
	/// </summary>
	private static bool m_bMonitorDataDirty = true;
	private static float m_AverageAwardModifier;
	private static int m_NoOfUncompleteUpgrades;

	private List<InspectableObjectInfo> m_Monitored = new List<InspectableObjectInfo>();

	private SRef m_rTitle = new SRef(string.Empty);
	private SRef m_rDescription = new SRef(string.Empty);
	private SRef m_rInstructions = new SRef(string.Empty);
	private IFRef<int> m_rLevel = new IFRef<int>(0);
	private IFRef<int> m_rNextLevelCost = new IFRef<int>(0);
	private IFRef<int> m_rHighScore = new IFRef<int>(0);
	private IFRef<int> m_rBestRound = new IFRef<int>(0);

	/// <summary>
	/// Found in the scene, or added to the main camera. Null when there is neither, e.g. while the
	/// scene is being torn down.
	/// </summary>
	public static InspectableObjectManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = Object.FindObjectOfType(typeof(InspectableObjectManager)) as InspectableObjectManager;
				if (m_Instance == null && Camera.main != null)
				{
					m_Instance = Camera.main.gameObject.AddComponent<InspectableObjectManager>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The object being inspected, null when none.
	/// </summary>
	public static InspectableObjectInfo ActiveInfo
	{
		get { return m_ActiveInfo; }
		set
		{
			m_ActiveInfo = value;
			if (m_Instance != null)
			{
				m_Instance.UpdateInfoRefs(false);
			}
		}
	}

	public static float AverageAwardModifier
	{
		get
		{
			UpdateMonitorData();
			return m_AverageAwardModifier;
		}
	}

	public static float ParlourModifier
	{
		get { return instance != null ? instance.m_ParlourModifier : 1.0f; }
	}

	/// <summary>
	/// How many monitored objects have a level left to buy.
	/// </summary>
	public static int NoOfUncompleteUpgrades
	{
		get
		{
			UpdateMonitorData();
			return m_NoOfUncompleteUpgrades;
		}
	}

	public static void MakeIOIMonitorDataDirty()
	{
		m_bMonitorDataDirty = true;
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public void Monitor(InspectableObjectInfo info)
	{
		if (info != null && !m_Monitored.Contains(info))
		{
			m_Monitored.Add(info);
			MakeIOIMonitorDataDirty();
		}
	}

	public void UnMonitor(InspectableObjectInfo info)
	{
		if (m_Monitored.Remove(info))
		{
			MakeIOIMonitorDataDirty();
		}

		if (m_ActiveInfo == info)
		{
			ActiveInfo = null;
		}
	}

	/// <summary>
	/// Fetches the active info's texts again, e.g. after an upgrade.
	/// </summary>
	public void LocaliseActiveInfo()
	{
		UpdateInfoRefs(true);
	}

	public string GetMiniGameRefusalVOEventUID(ChoreObjectInfo.EChoreType choreType)
	{
		return m_MiniGameRefusalVOPrefix + choreType.ToString();
	}

	public static Ref GetRefOfType(eGameInfoDataType type)
	{
		if (instance == null)
			return null;

		switch (type)
		{
		case eGameInfoDataType.Title:
			return instance.m_rTitle;
		case eGameInfoDataType.Description:
			return instance.m_rDescription;
		case eGameInfoDataType.Instructions:
			return instance.m_rInstructions;
		case eGameInfoDataType.Level:
			return instance.m_rLevel;
		case eGameInfoDataType.NextLevelCost:
			return instance.m_rNextLevelCost;
		case eGameInfoDataType.HighScore:
			return instance.m_rHighScore;
		case eGameInfoDataType.BestRound:
			return instance.m_rBestRound;
		}
		return null;
	}

	public static string GetDefaultReplacementTagForType(eGameInfoDataType type)
	{
		switch (type)
		{
		case eGameInfoDataType.Title:
			return "<title>";
		case eGameInfoDataType.Description:
			return "<description>";
		case eGameInfoDataType.Instructions:
			return "<instructions>";
		case eGameInfoDataType.Level:
			return "<level>";
		case eGameInfoDataType.NextLevelCost:
			return "<cost>";
		case eGameInfoDataType.HighScore:
			return "<high_score>";
		case eGameInfoDataType.BestRound:
			return "<best_round>";
		}
		return null;
	}

	/// <summary>
	/// Button clicks sent to this object (the GUI's button messages target the main camera) go to
	/// the object being inspected, which reads the button from UICamera.lastHit.
	/// </summary>
	private void OnClick()
	{
		if (m_ActiveInfo != null)
		{
			m_ActiveInfo.OnClick();
		}
	}

	private void OnPress(bool isPressed)
	{
		if (m_ActiveInfo != null)
		{
			m_ActiveInfo.OnPress(isPressed);
		}
	}

	/// <summary>
	/// Levels, costs and scores change while an object is inspected, so the refs follow every
	/// frame; the texts are cached by the info itself.
	/// </summary>
	private void Update()
	{
		UpdateInfoRefs(false);
	}

	/// <summary>
	/// Refs that do not apply to the active info, or all of them when none is active, are disabled
	/// and show an empty string.
	/// </summary>
	private void UpdateInfoRefs(bool bRelocalise)
	{
		InspectableObjectInfo info = m_ActiveInfo;
		bool bHasInfo = info != null;
		MiniGameInfo gameInfo = info as MiniGameInfo;

		m_rTitle.Enabled = bHasInfo;
		m_rDescription.Enabled = bHasInfo;
		m_rInstructions.Enabled = bHasInfo;
		m_rLevel.Enabled = bHasInfo;
		m_rNextLevelCost.Enabled = bHasInfo && info.bHasNextLevel;
		m_rHighScore.Enabled = gameInfo != null;
		m_rBestRound.Enabled = gameInfo != null;

		if (bHasInfo)
		{
			m_rTitle.Value = info.LocalisedTitle(bRelocalise);
			m_rDescription.Value = info.LocalisedDescription(bRelocalise);
			m_rInstructions.Value = info.LocalisedInstructions(bRelocalise);
			m_rLevel.Value = info.Level;
			m_rNextLevelCost.Value = info.NextLevelCost;
		}

		if (gameInfo != null)
		{
			m_rHighScore.Value = gameInfo.HighScore;
			m_rBestRound.Value = gameInfo.BestRound;
		}
	}

	/// <summary>
	/// Recounts the figures when an object was added, removed or changed level. Objects with no
	/// levels have no award modifier and are left out of the mean, which is 0 with none.
	/// </summary>
	private static void UpdateMonitorData()
	{
		if (!m_bMonitorDataDirty || instance == null)
			return;

		float sum = 0.0f;
		int count = 0;
		int uncomplete = 0;

		foreach (InspectableObjectInfo info in instance.m_Monitored)
		{
			if (info == null || info.Objects.Count == 0)
				continue;

			sum += info.AwardModifier;
			++count;

			if (info.bHasNextLevel)
			{
				++uncomplete;
			}
		}

		m_AverageAwardModifier = count > 0 ? sum / count : 0.0f;
		m_NoOfUncompleteUpgrades = uncomplete;
		m_bMonitorDataDirty = false;
	}
}
