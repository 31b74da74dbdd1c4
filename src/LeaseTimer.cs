using System;
using UnityEngine;

/// <summary>
/// Counts a client's lease down in game time (scaled, while the game runs). The remaining time is
/// saved, so a resumed lease carries on where it stopped. At zero it sends "OnLeaseTimerFinished"
/// to its own GameObject, once, and it fills UserDataDistributor's lease time refs.
/// </summary>
public class LeaseTimer : MonoBehaviour
{
	private const string m_kSaveRemainingKey = "LeaseTimerRemaining";
	private const string m_kFinishedMessage = "OnLeaseTimerFinished";

	private TimeSpan m_LeaseTime = TimeSpan.Zero;
	private TimeSpan m_RemainingTime = TimeSpan.Zero;
	private bool m_bRunning = false;
	/// <summary>
	/// Whole seconds left at the last save; the save is rewritten when this changes.
	/// </summary>
	private long m_SavedSeconds = -1;

	public TimeSpan RemainingTime
	{
		get { return m_RemainingTime; }
	}

	/// <summary>
	/// Sets the lease length. With bRestart the full lease is left and the timer waits for
	/// StartTimer; without it the saved remaining time is resumed (the whole lease when none is
	/// saved) and the timer runs on.
	/// </summary>
	public void SetTimer(TimeSpan leaseTime, bool bRestart)
	{
		m_LeaseTime = leaseTime;

		if (bRestart)
		{
			m_RemainingTime = leaseTime;
			m_bRunning = false;
		}
		else
		{
			m_RemainingTime = PlayerPrefs.HasKey(m_kSaveRemainingKey) ? LucidStaticUtils.PlayerPrefs_GetTimeSpan(m_kSaveRemainingKey) : leaseTime;
			if (m_RemainingTime > leaseTime)
			{
				m_RemainingTime = leaseTime;
			}
			if (m_RemainingTime < TimeSpan.Zero)
			{
				m_RemainingTime = TimeSpan.Zero;
			}
			m_bRunning = true;
		}

		Save();
		UpdateRefs();
	}

	public void StartTimer()
	{
		m_bRunning = true;
	}

	/// <summary>
	/// Moves the lease on by the time, stopping at zero; a running timer then finishes on its
	/// next update.
	/// </summary>
	public void Advance(TimeSpan time)
	{
		m_RemainingTime -= time;
		if (m_RemainingTime < TimeSpan.Zero)
		{
			m_RemainingTime = TimeSpan.Zero;
		}

		Save();
		UpdateRefs();
	}

	private void Update()
	{
		if (m_bRunning)
		{
			if (m_RemainingTime > TimeSpan.Zero)
			{
				m_RemainingTime -= TimeSpan.FromSeconds(Time.deltaTime);
			}

			if (m_RemainingTime <= TimeSpan.Zero)
			{
				m_RemainingTime = TimeSpan.Zero;
				m_bRunning = false;
				Save();
				UpdateRefs();
				SendMessage(m_kFinishedMessage, SendMessageOptions.DontRequireReceiver);
				return;
			}

			if ((long)m_RemainingTime.TotalSeconds != m_SavedSeconds)
			{
				Save();
			}
		}

		UpdateRefs();
	}

	private void OnApplicationPause(bool bPaused)
	{
		if (bPaused)
		{
			Save();
		}
	}

	private void OnDisable()
	{
		Save();
	}

	private void Save()
	{
		m_SavedSeconds = (long)m_RemainingTime.TotalSeconds;
		LucidStaticUtils.PlayerPrefs_SetTimeSpan(m_kSaveRemainingKey, m_RemainingTime);
	}

	/// <summary>
	/// Days, hours, minutes and seconds left, and the part of the lease left from 1 down to 0.
	/// </summary>
	private void UpdateRefs()
	{
		SetIntRef(UserDataDistributor.eUserDataType.LeaseTimeDays, m_RemainingTime.Days);
		SetIntRef(UserDataDistributor.eUserDataType.LeaseTimeHours, m_RemainingTime.Hours);
		SetIntRef(UserDataDistributor.eUserDataType.LeaseTimeMinutes, m_RemainingTime.Minutes);
		SetIntRef(UserDataDistributor.eUserDataType.LeaseTimeSeconds, m_RemainingTime.Seconds);

		IFRef<float> rLeaseTime01 = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.LeaseTime01) as IFRef<float>;
		if (rLeaseTime01 != null)
		{
			rLeaseTime01.Value = m_LeaseTime > TimeSpan.Zero ? Mathf.Clamp01((float)(m_RemainingTime.TotalSeconds / m_LeaseTime.TotalSeconds)) : 0.0f;
		}
	}

	private void SetIntRef(UserDataDistributor.eUserDataType type, int value)
	{
		IFRef<int> rValue = UserDataDistributor.GetRefOfType(type) as IFRef<int>;
		if (rValue != null)
		{
			rValue.Value = value;
		}
	}
}
