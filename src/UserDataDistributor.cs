/*
 * Keeps one reference cell per player value, such as credit, lease time parts, level, XP, volumes
 * and gender, and hands the cells out by enum so that several components can bind to the same one.
 * The instance is found in the scene or, failing that, added to the main camera. ExecuteInEditMode
 * means Awake also runs in the editor.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UserDataDistributor : MonoBehaviour
{
	public enum eUserDataType
	{
		InGameCredit,
		IRLCredit,
		LeaseTimeDays,
		LeaseTimeHours,
		LeaseTimeMinutes,
		LeaseTimeSeconds,
		LeaseTime01,
		Level,
		XP,
		XPMax,
		XP01,
		MusicVolume,
		SFXVolume,
		MainClientGender
	}

	/// <summary>
	/// Awake keeps the first instance that registers and ignores any later ones.
	/// </summary>
	private static UserDataDistributor m_Instance;

	private IFRef<float, int> m_rInGameCredit = new IFRef<float, int>(0f);

	private IFRef<float, int> m_rIRLCredit = new IFRef<float, int>(0f);

	private IFRef<int> m_rLeaseTimeSeconds = new IFRef<int>(0);

	private IFRef<int> m_rLeaseTimeMinutes = new IFRef<int>(0);

	private IFRef<int> m_rLeaseTimeHours = new IFRef<int>(0);

	private IFRef<int> m_rLeaseTimeDays = new IFRef<int>(0);

	private IFRef<float> m_rLeaseTime01 = new IFRef<float>(0f);

	/// <summary>
	/// Level starts at -1, while every other cell starts at zero or Male.
	/// </summary>
	private IFRef<int> m_rLevel = new IFRef<int>(-1);

	private IFRef<float, int> m_rXP = new IFRef<float, int>(0f);

	private IFRef<int> m_rXPMax = new IFRef<int>(0);

	private IFRef<float> m_rXP01 = new IFRef<float>(0f);

	private IFRef<float> m_rMusic01 = new IFRef<float>(0f);

	private IFRef<float> m_rSFX01 = new IFRef<float>(0f);

	private IFRef<Client.EGenderType> m_rClientGender = new IFRef<Client.EGenderType>(Client.EGenderType.Male);

	public static UserDataDistributor instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType(typeof(UserDataDistributor)) as UserDataDistributor;
				if (m_Instance == null)
				{
					// Creates the component when none exists, so a caller gets an instance as long
					// as a main camera exists.
					m_Instance = Camera.main.gameObject.AddComponent<UserDataDistributor>();
				}
			}
			return m_Instance;
		}
	}

	public void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	/// <summary>
	/// Returns the same cell object on every call for a type, so a value written through one holder
	/// is seen by all of them. An unlisted value gives null.
	/// </summary>
	public static Ref GetRefOfType(UserDataDistributor.eUserDataType type)
	{
		switch (type)
		{
		case UserDataDistributor.eUserDataType.InGameCredit:
			return UserDataDistributor.instance.m_rInGameCredit;
		case UserDataDistributor.eUserDataType.IRLCredit:
			return UserDataDistributor.instance.m_rIRLCredit;
		case UserDataDistributor.eUserDataType.LeaseTimeDays:
			return UserDataDistributor.instance.m_rLeaseTimeDays;
		case UserDataDistributor.eUserDataType.LeaseTimeHours:
			return UserDataDistributor.instance.m_rLeaseTimeHours;
		case UserDataDistributor.eUserDataType.LeaseTimeMinutes:
			return UserDataDistributor.instance.m_rLeaseTimeMinutes;
		case UserDataDistributor.eUserDataType.LeaseTimeSeconds:
			return UserDataDistributor.instance.m_rLeaseTimeSeconds;
		case UserDataDistributor.eUserDataType.LeaseTime01:
			return UserDataDistributor.instance.m_rLeaseTime01;
		case UserDataDistributor.eUserDataType.Level:
			return UserDataDistributor.instance.m_rLevel;
		case UserDataDistributor.eUserDataType.XP:
			return UserDataDistributor.instance.m_rXP;
		case UserDataDistributor.eUserDataType.XPMax:
			return UserDataDistributor.instance.m_rXPMax;
		case UserDataDistributor.eUserDataType.XP01:
			return UserDataDistributor.instance.m_rXP01;
		case UserDataDistributor.eUserDataType.MusicVolume:
			return UserDataDistributor.instance.m_rMusic01;
		case UserDataDistributor.eUserDataType.SFXVolume:
			return UserDataDistributor.instance.m_rSFX01;
		case UserDataDistributor.eUserDataType.MainClientGender:
			return UserDataDistributor.instance.m_rClientGender;
		}
		return null;
	}

	/// <summary>
	/// LeaseTime01, XP01 and both volumes have no tag and return null. Both credit kinds share
	/// "&lt;credit&gt;".
	/// </summary>
	public static string GetDefaultReplacementTagForType(UserDataDistributor.eUserDataType type)
	{
		switch (type)
		{
		case UserDataDistributor.eUserDataType.InGameCredit:
			return "<credit>";
		case UserDataDistributor.eUserDataType.IRLCredit:
			return "<credit>";
		case UserDataDistributor.eUserDataType.LeaseTimeDays:
			return "<days>";
		case UserDataDistributor.eUserDataType.LeaseTimeHours:
			return "<hours>";
		case UserDataDistributor.eUserDataType.LeaseTimeMinutes:
			return "<minutes>";
		case UserDataDistributor.eUserDataType.LeaseTimeSeconds:
			return "<seconds>";
		case UserDataDistributor.eUserDataType.Level:
			return "<level>";
		case UserDataDistributor.eUserDataType.XP:
			return "<xp>";
		case UserDataDistributor.eUserDataType.XPMax:
			return "<xp_max>";
		case UserDataDistributor.eUserDataType.MainClientGender:
			return "<gender>";
		}
		return null;
	}
}
