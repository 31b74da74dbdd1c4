/*
 * Tracks a client's per-chore state and paces its voice-over events. C_Profile keeps, for each
 * chore type, an award level that decays linearly over the lease and an allowance that refills at
 * the same rate from the moment of the last award. It judges refusals against the current player
 * level's refusal values. Profiles are generated at random from level data, saved to PlayerPrefs
 * under a key prefix and reloaded from that prefix. The Client component counts down between
 * voice-over events and passes navigation and clothing queries to components on the same object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Client : MonoBehaviour
{
	public class C_Profile
	{
		int m_DefinitionIndex = 0;
		/// <summary>
		/// Key prefix the profile was last saved or loaded under. AwardPoints re-saves under it,
		/// and Save deletes the old prefix's keys when a different prefix is passed.
		/// </summary>
		private string m_Prefix = string.Empty;

		public string m_Name;
		public Client.EGenderType m_Gender;
		public TimeSpan m_LeaseTime;
		
		/// <summary>
		/// All four arrays are indexed by (int)EChoreType and sized by Max, so Max has to come
		/// after every real chore value.
		/// </summary>
		private float[] m_ChoreAwards = new float[(int)ChoreObjectInfo.EChoreType.Max];
		/// <summary>
		/// Allowance level in 0..1 as of the last award; the current value is derived by adding
		/// refill since m_ChoreAwardRemainTimes.
		/// </summary>
		private float[] m_ChoreAllowanceValues = new float[(int)ChoreObjectInfo.EChoreType.Max];
		/// <summary>
		/// Timer RemainingTime captured at the last award, or the full lease for a fresh profile;
		/// elapsed refill time is measured from it.
		/// </summary>
		private TimeSpan[] m_ChoreAwardRemainTimes = new TimeSpan[(int)ChoreObjectInfo.EChoreType.Max];
		/// <summary>
		/// Total amount a chore's award decays, and its allowance refills, over the whole lease.
		/// </summary>
		private float[] m_ChoreCounts = new float[(int)ChoreObjectInfo.EChoreType.Max];
		
		public int DefinitionIndex { get { return m_DefinitionIndex; } set { m_DefinitionIndex = value; } }
		public float GetHappiness(bool bClamp = false) { return GetHappiness(ClientManager.Timer.RemainingTime, bClamp); }
		/// <summary>
		/// Mean of every chore's decayed award at elapsed time m_LeaseTime - timeLeft; values 0.9
		/// and -0.1 average to 0.4. Unclamped, the result can fall below 0 or exceed 1.
		/// </summary>
		public float GetHappiness(TimeSpan timeLeft, bool bClamp = false)
		{
			bool bUnused = false;
			float sum = 0.0f;
			for (int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i)
			{
				sum += CalculateChoreValue(i, m_LeaseTime - timeLeft, out bUnused);
			}
			
			float average = sum / (float)ChoreObjectInfo.EChoreType.Max;
			
			if (bClamp)
			{
				average = Mathf.Clamp01(average);
			}
			return average;
		}
		
		public void AwardPoints(ChoreObjectInfo.EChoreType type, float value)
		{
			int choreIdx = (int)type;
			m_ChoreAwards[choreIdx] += value;
			bool bUnused;
			// The allowance is read with its accrued refill before the timestamp is reset below;
			// restamping first would discard that refill. Example: stored 0.2 plus 0.2 refill
			// minus an award of 0.3 gives 0.1.
			m_ChoreAllowanceValues[choreIdx] = Mathf.Clamp01(GetAllowanceValue(type, out bUnused) - value);
			m_ChoreAwardRemainTimes[choreIdx] = ClientManager.Timer.RemainingTime;
			// Writes only the award, allowance and timestamp keys, under the prefix already in
			// use.
			Save(this, m_Prefix, true);
		}
		
		public float GetChoreValue(ChoreObjectInfo.EChoreType type, out bool bRefused)
		{
			return CalculateChoreValue((int)type, m_LeaseTime - ClientManager.Timer.RemainingTime, out bRefused);
		}

		public float GetChoreValue(ChoreObjectInfo.EChoreType type, TimeSpan timePassed, out bool bRefused)
		{
			return CalculateChoreValue((int)type, timePassed, out bRefused);
		}
		
		private float CalculateChoreValue(int idx, TimeSpan timePassed, out bool bRefused)
		{
			bRefused = false;
			// Guard for the Max sentinel; the loops in this class stop before reaching it.
			if (idx == (int)ChoreObjectInfo.EChoreType.Max)
				return 0.0f;
			
			// Linear decay: count 2, lease 600 s, 150 s passed gives 0.5, so an award of 0.8
			// becomes 0.3.
			double calculatedCount = m_ChoreCounts[idx] / m_LeaseTime.TotalSeconds * timePassed.TotalSeconds;
			float value = m_ChoreAwards[idx] - (float)calculatedCount;
			
			PlayerLevel.C_LevelData levelData = PlayerLevel.GetCurrentLevelData();
			// A chore counts as refused when its value sits above 1 minus that chore's refusal
			// value for the current level.
			bRefused = value > (1.0f - levelData.GetRefusalValue(idx));
			return value;
		}

		public float GetAllowanceValue(ChoreObjectInfo.EChoreType type, out bool bRefused)
		{
			// Positive while RemainingTime falls: stored 300 s minus current 240 s gives 60 s of
			// refill.
			TimeSpan timeSinceLastUpdate = m_ChoreAwardRemainTimes[(int)type] - ClientManager.Timer.RemainingTime;
			return CalculateAllowanceValue((int)type, timeSinceLastUpdate, out bRefused);
		}
		
		public float GetAllowanceValue(ChoreObjectInfo.EChoreType type, TimeSpan timePassed, out bool bRefused)
		{
			return CalculateAllowanceValue((int)type, timePassed, out bRefused);
		}
		
		private float CalculateAllowanceValue(int idx, TimeSpan timePassed, out bool bRefused)
		{
			double calculatedCount = m_ChoreCounts[idx] / m_LeaseTime.TotalSeconds * timePassed.TotalSeconds;
			// Refill uses the same rate as the award decay: 0.2 + 2 / 600 × 60 = 0.4, clamped to
			// 1.
			float value = Mathf.Clamp01(m_ChoreAllowanceValues[idx] + (float)calculatedCount);

			PlayerLevel.C_LevelData levelData = PlayerLevel.GetCurrentLevelData();
			// Here refusal is the opposite test: an allowance below the refusal value.
			bRefused = value < levelData.GetRefusalValue(idx);
			
			return value;
		}
		
		public float AverageAllowance()
		{
			bool bRefused;
			float sum = 0.0f;
			for (int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i)
			{
				sum += GetAllowanceValue((ChoreObjectInfo.EChoreType)i, out bRefused);
			}
			return sum / (float)ChoreObjectInfo.EChoreType.Max;
		}

		/// <summary>
		/// Returns the refusal voice-over UID for one chore picked at random among those refused by
		/// allowance, or an empty string if none is refused or no InspectableObjectManager exists.
		/// </summary>
		public string GetMiniGameRefusalVOEventUID()
		{
			bool bRefused;
			List<int> refusedChores = new List<int>();
			for (int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i)
			{
				GetAllowanceValue((ChoreObjectInfo.EChoreType)i, out bRefused);
				if (bRefused)
				{
					refusedChores.Add(i);
				}
			}

			if (refusedChores.Count == 0)
				return string.Empty;

			// The integer Random.Range excludes its upper bound, so any list index can be drawn.
			int choreIdx = refusedChores[UnityEngine.Random.Range(0, refusedChores.Count)];
			InspectableObjectManager inspectableObjMgr = InspectableObjectManager.instance;

			return inspectableObjMgr == null ? string.Empty : inspectableObjMgr.GetMiniGameRefusalVOEventUID((ChoreObjectInfo.EChoreType)choreIdx);
		}

		/// <summary>
		/// Any and None both mean no preference, so a random gender is drawn. Each chore starts
		/// with allowance 1 - award, and its timestamp is set to the full lease.
		/// </summary>
		public static C_Profile GenerateRandom(int playerLevel, ClientGenerator generator, Client.EGenderType forcedGender = Client.EGenderType.Any)
		{
			C_Profile result = new C_Profile();
			result.m_LeaseTime = RandomLeaseTime(playerLevel);
			result.m_Gender = forcedGender == Client.EGenderType.Any || forcedGender == Client.EGenderType.None ? RandomGender() : forcedGender;
			result.m_Name = generator.RandomName(result.m_Gender);

			foreach (ChoreObjectInfo.EChoreType eType in Enum.GetValues(typeof(ChoreObjectInfo.EChoreType)))
			{
				if (eType == ChoreObjectInfo.EChoreType.Max)
					break;

				int idx = (int)eType;
				result.m_ChoreAwards[idx] = RandomChoreStartValue(eType, playerLevel);
				result.m_ChoreAllowanceValues[idx] = 1.0f - result.m_ChoreAwards[idx];
				result.m_ChoreAwardRemainTimes[idx] = result.m_LeaseTime;
				result.m_ChoreCounts[idx] = RandomChoreCount(eType, playerLevel);
			}
			
			return result;
		}
		
		/// <summary>
		/// Deletes the identity keys and each chore's award, timestamp and count keys under the
		/// given prefix.
		/// </summary>
		public static void RevertSave(string prefix)
		{
			PlayerPrefs.DeleteKey(prefix + "DefinitionIndex");
			LucidStaticUtils.PlayerPrefs_DeleteTimeSpanKey(prefix + "LeaseTime");
			PlayerPrefs.DeleteKey(prefix + "Gender");
			PlayerPrefs.DeleteKey(prefix + "Name");

			foreach (ChoreObjectInfo.EChoreType eType in Enum.GetValues(typeof(ChoreObjectInfo.EChoreType)))
			{
				if (eType == ChoreObjectInfo.EChoreType.Max)
					break;

				PlayerPrefs.DeleteKey(prefix + "ChoreAwards" + eType.ToString());
				PlayerPrefs.DeleteKey(prefix + "ChoreAwardRemainTimes" + eType.ToString());
				PlayerPrefs.DeleteKey(prefix + "ChoreCounts" + eType.ToString());
			}
		}

		public static void Save(C_Profile profile, string prefix, bool bAwardsOnly = false)
		{
			if (profile == null)
				return;

			// Moving to a new prefix removes the old keys and forces a full write, so the new
			// prefix receives every field and not just the awards.
			if (profile.m_Prefix != prefix)
			{
				RevertSave(profile.m_Prefix);
				bAwardsOnly = false;
			}

			profile.m_Prefix = prefix;

			if (!bAwardsOnly)
			{
				PlayerPrefs.SetInt(prefix + "DefinitionIndex", profile.DefinitionIndex);
				LucidStaticUtils.PlayerPrefs_SetTimeSpan(prefix + "LeaseTime", profile.m_LeaseTime);
				PlayerPrefs.SetInt(prefix + "Gender", (int)profile.m_Gender);
				PlayerPrefs.SetString(prefix + "Name", profile.m_Name);
			}

			foreach (ChoreObjectInfo.EChoreType eType in Enum.GetValues(typeof(ChoreObjectInfo.EChoreType)))
			{
				if (eType == ChoreObjectInfo.EChoreType.Max)
					break;
				
				PlayerPrefs.SetFloat(prefix + "ChoreAwards" + eType.ToString(), profile.m_ChoreAwards[(int)eType]);
				// The allowance value is stored under the ClampedChoreAwards key name.
				PlayerPrefs.SetFloat(prefix + "ClampedChoreAwards" + eType.ToString(), profile.m_ChoreAllowanceValues[(int)eType]);
				LucidStaticUtils.PlayerPrefs_SetTimeSpan(prefix + "ChoreAwardRemainTimes" + eType.ToString(), profile.m_ChoreAwardRemainTimes[(int)eType]);
				if (!bAwardsOnly)
				{
					PlayerPrefs.SetFloat(prefix + "ChoreCounts" + eType.ToString(), profile.m_ChoreCounts[(int)eType]);
				}
			}
		}

		/// <summary>
		/// Presence of the DefinitionIndex key marks a saved profile. Any other missing key reads
		/// back as the PlayerPrefs default, such as 0 or an empty string.
		/// </summary>
		public static bool Load(string prefix, ref C_Profile profile)
		{
			// On failure the ref argument is left null, not unchanged.
			profile = null;
			if (!PlayerPrefs.HasKey(prefix + "DefinitionIndex"))
				return false;

			profile = new C_Profile();
			profile.m_Prefix = prefix;
			profile.DefinitionIndex = PlayerPrefs.GetInt(prefix + "DefinitionIndex");
			profile.m_LeaseTime = LucidStaticUtils.PlayerPrefs_GetTimeSpan(prefix + "LeaseTime");
			profile.m_Gender = (Client.EGenderType)PlayerPrefs.GetInt(prefix + "Gender");
			profile.m_Name = PlayerPrefs.GetString(prefix + "Name");

			foreach (ChoreObjectInfo.EChoreType eType in Enum.GetValues(typeof(ChoreObjectInfo.EChoreType)))
			{
				if (eType == ChoreObjectInfo.EChoreType.Max)
					break;
				
				profile.m_ChoreAwards[(int)eType] = PlayerPrefs.GetFloat(prefix + "ChoreAwards" + eType.ToString());
				profile.m_ChoreAllowanceValues[(int)eType] = PlayerPrefs.GetFloat(prefix + "ClampedChoreAwards" + eType.ToString());
				profile.m_ChoreAwardRemainTimes[(int)eType] = LucidStaticUtils.PlayerPrefs_GetTimeSpan(prefix + "ChoreAwardRemainTimes" + eType.ToString());
				profile.m_ChoreCounts[(int)eType] = PlayerPrefs.GetFloat(prefix + "ChoreCounts" + eType.ToString());
			}
			
			return true;
		}
	}

	/// <summary>
	/// Seconds until the next voice-over request. It starts at 0, so the first Update requests an
	/// event.
	/// </summary>
	float m_VOTimer = 0.0f;

	public enum EGenderType
	{
		Male,
		Female,
		Any,
		None
	}
	
	public bool m_PlayVO = true;
	public float m_VOEventMinTime = 5.0f;
	public float m_VOEventMaxTime = 15.0f;
	
	static public Client.EGenderType RandomGender()
	{
		// Random.value covers 0 to 1, so the two genders come out at roughly even odds.
		return UnityEngine.Random.value > 0.5f ? Client.EGenderType.Male : Client.EGenderType.Female;
	}

	static public TimeSpan RandomLeaseTime(int level)
	{
		PlayerLevel.C_LevelData playerLevel = PlayerLevel.GetLevelData(level);
		return playerLevel.RandomLeaseTime;
	}
	
	static public float RandomChoreCount(ChoreObjectInfo.EChoreType eChore, int level)
	{
		PlayerLevel.C_LevelData playerLevel = PlayerLevel.GetLevelData(level);
		return playerLevel.RandomChoreCount(eChore);
	}
	
	static public float RandomChoreStartValue(ChoreObjectInfo.EChoreType eChore, int level)
	{
		PlayerLevel.C_LevelData playerLevel = PlayerLevel.GetLevelData(level);
		return playerLevel.RandomChoreStartValue(eChore);
	}

	public bool IsNavigating
	{
		get
		{
			DogAIController dogAi = GetComponent<DogAIController>();
			// Reports false when the object has no DogAIController.
			return dogAi != null ? dogAi.IsWalking() : false;
		}
	}
	
	//Profile of the client that includes information about chore allowance
	public ClientGenerator.C_ClientDef Definition { get; set; }
	public C_Profile Profile { get; set; }

	public void SetVOTimer(float time) { m_VOTimer = time; }
	
	// Use this for initialization
	void Start ()
	{
		// Assignment replaces any callback already registered, so the most recently started Client
		// receives the played notifications.
		VOEventController.OnPlayed = OnVOEventPlayed;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_PlayVO)
		{
			m_VOTimer -= Time.deltaTime;
			// The timer keeps going negative, and PlayNextEvent is called every frame until
			// OnVOEventPlayed pushes it forward again.
			if (m_VOTimer < 0.0f)
			{
				VOEventController.PlayNextEvent(false);
			}		
		}
	}
	
	public bool OnVOEventPlayed(C_VOEventData data)
	{
		// The next gap covers the clip plus a random pause: a 3 s clip with limits 5 to 15 gives 8
		// to 18 s.
		m_VOTimer = data.Duration + UnityEngine.Random.Range(m_VOEventMinTime, m_VOEventMaxTime);
		// Always returns false.
		return false;
	}
	
	public void ToggleClothes(bool on)
	{
		// Does nothing if the object has no DogDefinition.
		DogDefinition def = GetComponent<DogDefinition>();
		if (def != null)
		{
			if (on)
			{
				def.ShowClothes();
			}
			else
			{
				def.HideClothes();
			}
		}
	}
}
