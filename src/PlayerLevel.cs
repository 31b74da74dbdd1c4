using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The player's level, from 0, and the XP gathered toward the next one. Reaching the level's XP
/// threshold raises the level and carries the rest over; at the last level XP stops at the
/// threshold. Both are saved on every change and shown through UserDataDistributor's Level, XP,
/// XPMax and XP01 refs. The per-level data (lease times, chore counts and start values, refusal
/// values, use caps, award values) is read from Resources/PlayerLevels.
/// </summary>
public class PlayerLevel : SerializableObject
{
	/// <summary>
	/// One entry of the level data file's "Levels" array:
	/// {"XP":100, "LeaseTime":{"Min":"0:10:00","Max":"0:15:00"},
	///  "Chores":{"Bathing":{"Count":{"Min":1,"Max":2},"StartValue":{"Min":0.2,"Max":0.5},"Refusal":0.1,"UseCap":1}, ...},
	///  "Awards":{"Parlour":{"Credit":20,"XP":10}, ...}}
	/// Chores are keyed by ChoreObjectInfo.EChoreType names and awards by C_AwardInfo.EAwardType
	/// names; anything missing reads as 0.
	/// </summary>
	public class C_LevelData
	{
		private int m_XPToNextLevel;
		private TimeSpan m_LeaseTimeMin;
		private TimeSpan m_LeaseTimeMax;

		private float[] m_ChoreCountMin = new float[(int)ChoreObjectInfo.EChoreType.Max];
		private float[] m_ChoreCountMax = new float[(int)ChoreObjectInfo.EChoreType.Max];
		private float[] m_ChoreStartValueMin = new float[(int)ChoreObjectInfo.EChoreType.Max];
		private float[] m_ChoreStartValueMax = new float[(int)ChoreObjectInfo.EChoreType.Max];
		private float[] m_RefusalValues = new float[(int)ChoreObjectInfo.EChoreType.Max];
		private float[] m_UseCaps = new float[(int)ChoreObjectInfo.EChoreType.Max];

		private int[] m_AwardCredits = new int[(int)C_AwardInfo.EAwardType.Max];
		private int[] m_AwardXPs = new int[(int)C_AwardInfo.EAwardType.Max];

		public C_LevelData()
		{
		}

		public C_LevelData(JSONNode node)
		{
			JSONNode value = Child(node, "XP");
			if (value != null)
			{
				m_XPToNextLevel = value.AsInt;
			}

			JSONNode lease = Child(node, "LeaseTime");
			m_LeaseTimeMin = ReadTimeSpan(Child(lease, "Min"));
			m_LeaseTimeMax = ReadTimeSpan(Child(lease, "Max"));

			JSONNode chores = Child(node, "Chores");
			for (int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i)
			{
				JSONNode chore = Child(chores, ((ChoreObjectInfo.EChoreType)i).ToString());
				m_ChoreCountMin[i] = ReadFloat(Child(Child(chore, "Count"), "Min"));
				m_ChoreCountMax[i] = ReadFloat(Child(Child(chore, "Count"), "Max"));
				m_ChoreStartValueMin[i] = ReadFloat(Child(Child(chore, "StartValue"), "Min"));
				m_ChoreStartValueMax[i] = ReadFloat(Child(Child(chore, "StartValue"), "Max"));
				m_RefusalValues[i] = ReadFloat(Child(chore, "Refusal"));
				m_UseCaps[i] = ReadFloat(Child(chore, "UseCap"));
			}

			JSONNode awards = Child(node, "Awards");
			for (int i = 0; i < (int)C_AwardInfo.EAwardType.Max; ++i)
			{
				JSONNode award = Child(awards, ((C_AwardInfo.EAwardType)i).ToString());
				m_AwardCredits[i] = (int)ReadFloat(Child(award, "Credit"));
				m_AwardXPs[i] = (int)ReadFloat(Child(award, "XP"));
			}
		}

		/// <summary>
		/// XP needed to go from this level to the next; at the last level, the most XP kept.
		/// </summary>
		public int XPToNextLevel
		{
			get { return m_XPToNextLevel; }
		}

		/// <summary>
		/// A lease between the level's shortest and longest, to the second.
		/// </summary>
		public TimeSpan RandomLeaseTime
		{
			get { return TimeSpan.FromSeconds(Mathf.Round(Random.Range((float)m_LeaseTimeMin.TotalSeconds, (float)m_LeaseTimeMax.TotalSeconds))); }
		}

		/// <summary>
		/// How many times over a lease the chore's value falls by a whole 1.0.
		/// </summary>
		public float RandomChoreCount(ChoreObjectInfo.EChoreType eChore)
		{
			int idx = (int)eChore;
			return InRange(idx) ? Random.Range(m_ChoreCountMin[idx], m_ChoreCountMax[idx]) : 0.0f;
		}

		/// <summary>
		/// The chore's value when a client arrives.
		/// </summary>
		public float RandomChoreStartValue(ChoreObjectInfo.EChoreType eChore)
		{
			int idx = (int)eChore;
			return InRange(idx) ? Random.Range(m_ChoreStartValueMin[idx], m_ChoreStartValueMax[idx]) : 0.0f;
		}

		/// <summary>
		/// Indexed by chore type: a chore is refused when its value is above 1 minus this, or its
		/// allowance below it.
		/// </summary>
		public float GetRefusalValue(int choreIdx)
		{
			return InRange(choreIdx) ? m_RefusalValues[choreIdx] : 0.0f;
		}

		/// <summary>
		/// The most points one use of the chore can award.
		/// </summary>
		public float GetUseCap(ChoreObjectInfo.EChoreType eChore)
		{
			int idx = (int)eChore;
			return InRange(idx) ? m_UseCaps[idx] : 0.0f;
		}

		public int GetAwardCreditValue(C_AwardInfo.EAwardType type)
		{
			int idx = (int)type;
			return (-1 < idx && idx < m_AwardCredits.Length) ? m_AwardCredits[idx] : 0;
		}

		public int GetAwardXPValue(C_AwardInfo.EAwardType type)
		{
			int idx = (int)type;
			return (-1 < idx && idx < m_AwardXPs.Length) ? m_AwardXPs[idx] : 0;
		}

		private bool InRange(int choreIdx)
		{
			return -1 < choreIdx && choreIdx < (int)ChoreObjectInfo.EChoreType.Max;
		}

		private static JSONNode Child(JSONNode node, string key)
		{
			if (node == null)
				return null;
			JSONNode child = node[key];
			return child != null ? child : null;
		}

		private static float ReadFloat(JSONNode node)
		{
			return node != null ? node.AsFloat : 0.0f;
		}

		private static TimeSpan ReadTimeSpan(JSONNode node)
		{
			TimeSpan result;
			if (node != null && TimeSpan.TryParse(node.Value, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return TimeSpan.Zero;
		}
	}

	private const string m_kLevelDataFile = "PlayerLevels";
	private const string m_kSaveLevelKey = "PlayerLevel";
	private const string m_kSaveXPKey = "PlayerXP";

	private static PlayerLevel m_Instance;
	private static List<C_LevelData> m_LevelData;

	private int m_Level;
	private int m_XP;
	private bool m_bStarted;

	/// <summary>
	/// The scene's PlayerLevel, created on its own object when the scene has none, since all it
	/// needs is the save and the data file.
	/// </summary>
	public static PlayerLevel Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType(typeof(PlayerLevel)) as PlayerLevel;
				if (m_Instance == null)
				{
					m_Instance = new GameObject("PlayerLevel").AddComponent<PlayerLevel>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Setting the level directly keeps the XP, short of the new level's threshold.
	/// </summary>
	public int Level
	{
		get { return m_Level; }
		set
		{
			int level = Mathf.Clamp(value, 0, LevelMax);
			int xp = m_XP;
			int threshold = GetLevelData(level).XPToNextLevel;
			if (level < LevelMax && threshold > 0)
			{
				xp = Mathf.Min(xp, threshold - 1);
			}
			Apply(level, xp, true);
		}
	}

	/// <summary>
	/// XP toward the next level; adding past the threshold raises the level, more than once if
	/// the XP covers several thresholds.
	/// </summary>
	public int XP
	{
		get { return m_XP; }
		set { Apply(m_Level, value, true); }
	}

	public static int LevelMax
	{
		get { return LevelData.Count - 1; }
	}

	/// <summary>
	/// A level past the data uses the last level's, and a negative one level 0's.
	/// </summary>
	public static C_LevelData GetLevelData(int level)
	{
		List<C_LevelData> data = LevelData;
		return data[Mathf.Clamp(level, 0, data.Count - 1)];
	}

	public static C_LevelData GetCurrentLevelData()
	{
		return GetLevelData(Instance.Level);
	}

	private static List<C_LevelData> LevelData
	{
		get
		{
			if (m_LevelData == null)
			{
				m_LevelData = new List<C_LevelData>();

				TextAsset file = Resources.Load(m_kLevelDataFile, typeof(TextAsset)) as TextAsset;
				JSONNode root = file != null ? JSON.Parse(file.text) : null;
				JSONNode levels = root != null ? root["Levels"] : null;
				JSONArray array = levels != null ? levels.AsArray : null;
				if (array != null)
				{
					for (int i = 0; i < array.Count; ++i)
					{
						m_LevelData.Add(new C_LevelData(array[i]));
					}
				}

				// A missing or empty file still gives level 0, with nothing in it.
				if (m_LevelData.Count == 0)
				{
					Debug.LogError("No player level data found in Resources/" + m_kLevelDataFile);
					m_LevelData.Add(new C_LevelData());
				}
			}
			return m_LevelData;
		}
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
		Load();
	}

	private void Start()
	{
		m_bStarted = true;
		UpdateRefs();
	}

	/// <summary>
	/// Levels up while the XP covers the threshold, then stores, saves, shows the values and tells
	/// the shop when the level changed.
	/// </summary>
	private void Apply(int level, int xp, bool bSave)
	{
		level = Mathf.Clamp(level, 0, LevelMax);
		xp = Mathf.Max(xp, 0);

		int threshold = GetLevelData(level).XPToNextLevel;
		while (level < LevelMax && threshold > 0 && xp >= threshold)
		{
			xp -= threshold;
			++level;
			threshold = GetLevelData(level).XPToNextLevel;
		}

		if (level == LevelMax)
		{
			xp = Mathf.Min(xp, Mathf.Max(threshold, 0));
		}

		bool bLevelChanged = level != m_Level;
		m_Level = level;
		m_XP = xp;

		if (bSave)
		{
			Save();
		}

		if (m_bStarted)
		{
			UpdateRefs();

			if (bLevelChanged && ShopMain.instance != null)
			{
				ShopMain.instance.MSG_OnLevelChange(m_Level);
			}
		}
	}

	private void UpdateRefs()
	{
		int threshold = GetLevelData(m_Level).XPToNextLevel;

		IFRef<int> rLevel = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.Level) as IFRef<int>;
		if (rLevel != null)
			rLevel.Value = m_Level;

		IFRef<float, int> rXP = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.XP) as IFRef<float, int>;
		if (rXP != null)
			rXP.Value = m_XP;

		IFRef<int> rXPMax = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.XPMax) as IFRef<int>;
		if (rXPMax != null)
			rXPMax.Value = threshold;

		IFRef<float> rXP01 = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.XP01) as IFRef<float>;
		if (rXP01 != null)
			rXP01.Value = threshold > 0 ? Mathf.Clamp01((float)m_XP / threshold) : 1.0f;
	}

	public override void RevertSave()
	{
		PlayerPrefs.DeleteKey(m_kSaveLevelKey);
		PlayerPrefs.DeleteKey(m_kSaveXPKey);
		Apply(0, 0, false);
	}

	public override void Save()
	{
		PlayerPrefs.SetInt(m_kSaveLevelKey, m_Level);
		PlayerPrefs.SetInt(m_kSaveXPKey, m_XP);
	}

	/// <summary>
	/// A save made with other level data is brought within it, without saving.
	/// </summary>
	public override void Load()
	{
		Apply(PlayerPrefs.GetInt(m_kSaveLevelKey, 0), PlayerPrefs.GetInt(m_kSaveXPKey, 0), false);
	}
}
