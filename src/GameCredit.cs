/*
 * Holds two credit balances, in-game and IRL, saved in PlayerPrefs. Each setter stores the new
 * target and writes it to PlayerPrefs at once. Update then eases the displayed values, taken from
 * UserDataDistributor in Start, toward the targets, and plays a change sound at most once per clip
 * length. Start loads the saved values and snaps the displays to them.
 */
using UnityEngine;

public class GameCredit : SerializableObject
{
	static private GameCredit		m_Instance = null;
	/// <summary>
	/// Found by scene search on first use. Start then sets it to the running component.
	/// </summary>
	static public GameCredit		Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType(typeof(GameCredit)) as GameCredit;
			}
			return m_Instance;
		}
	}

	public bool		m_Revert;
	public float	m_AnimateSpeed = 1.0f;

	public int		m_StartInGameCredit;
	private int		m_TargetInGameCredit;
	public int		InGameCredit
	{
		get { return m_TargetInGameCredit; }
		set
		{
			m_TargetInGameCredit = value;
			SaveInGameCredit(value);

			if (value < 0)
			{
				Debug.LogWarning("The latest purchase caused the user (IG) credit to become negative.");
			}
		}
	}

	public int		m_StartIRLCredit;
	private int		m_TargetIRLCredit;
	public int		IRLCredit
	{
		get { return m_TargetIRLCredit; }
		set
		{
			m_TargetIRLCredit = value;
			SaveIRLCredit(value);
			
			if (value < 0)
			{
				Debug.LogWarning("The latest purchase caused the user (IRL) credit to become negative.");
			}
		}
	}

	public AudioClip m_InGameCreditChangeAudioClip;
	public AudioClip m_IRLCreditChangeAudioClip;

	private int m_iPrevInGameCredit;
	private int m_iPrevIRLCredit;

	private float m_InGameSoundTimer;
	private float m_IRLSoundTimer;

	private IFRef<float, int> m_rInGameCredit;
	private IFRef<float, int> m_rIRLCredit;

	/// <summary>
	/// Works as an inspector button: ticking m_Revert resets both balances to their start values,
	/// then the box is cleared.
	/// </summary>
	void			OnValidate()
	{
		if (m_Revert)
		{
			RevertSave();
			m_Revert = false;
		}
	}

	void			Start()
	{
		m_Instance = this;

		m_rInGameCredit = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.InGameCredit) as IFRef<float, int>;
		m_rIRLCredit = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.IRLCredit) as IFRef<float, int>;

		Load();
		SetCreditRefsToTarget();
	}

	void			Update()
	{
		// Displays move only while visible. Targets can still change meanwhile, and the display
		// catches up once it is shown again.
		if (m_rInGameCredit != null && m_rInGameCredit.Visible && m_rInGameCredit.Value != m_TargetInGameCredit)
		{
			if (m_AnimateSpeed <= 0.0f)
			{
				m_rInGameCredit.Value = m_TargetInGameCredit;
			}
			else
			{
				// Each frame covers a fraction of the remaining gap. At speed 1 with dt 0.1, 100
				// toward 200 becomes 110, then 119, slowing as it nears the target.
				float change = (m_TargetInGameCredit - m_rInGameCredit.Value) * m_AnimateSpeed * Time.deltaTime;
				m_rInGameCredit.Value += change;

				if (m_rInGameCredit.Value < m_TargetInGameCredit)
					m_rInGameCredit.Value = Mathf.Min(m_rInGameCredit.Value, m_TargetInGameCredit);
				else
					m_rInGameCredit.Value = Mathf.Max(m_rInGameCredit.Value, m_TargetInGameCredit);

				// The sound triggers only when the whole-number part of the displayed value
				// changes.
				if (m_iPrevInGameCredit != (int)m_rInGameCredit.Value)
				{
					OnInGameCreditChange();
					m_iPrevInGameCredit = (int)m_rInGameCredit.Value;
				}
			}
		}

		if (m_rIRLCredit != null && m_rIRLCredit.Visible && m_rIRLCredit.Value != m_TargetIRLCredit)
		{
			if (m_AnimateSpeed <= 0.0f)
			{
				m_rIRLCredit.Value = m_TargetIRLCredit;
			}
			else
			{
				float change = (m_TargetIRLCredit - m_rIRLCredit.Value) * m_AnimateSpeed * Time.deltaTime;
				m_rIRLCredit.Value += change;

				if (m_rIRLCredit.Value < m_TargetIRLCredit)
					m_rIRLCredit.Value = (int)Mathf.Min(m_rIRLCredit.Value, m_TargetIRLCredit);
				else
					m_rIRLCredit.Value = (int)Mathf.Max(m_rIRLCredit.Value, m_TargetIRLCredit);

				if (m_iPrevIRLCredit != (int)m_rIRLCredit.Value)
				{
					OnIRLCreditChange();
					m_iPrevIRLCredit = (int)m_rIRLCredit.Value;
				}
			}
		}

		if (m_InGameSoundTimer > 0.0f)
			m_InGameSoundTimer -= Time.deltaTime;

		if (m_IRLSoundTimer > 0.0f)
			m_IRLSoundTimer -= Time.deltaTime;
	}

	/// <summary>
	/// The timer counts down in Update and is reset to the clip length on each play, so sounds do
	/// not overlap.
	/// </summary>
	private void	OnInGameCreditChange()
	{
		if (m_InGameSoundTimer <= 0.0f)
		{
			NGUITools.PlaySound(m_InGameCreditChangeAudioClip);
			m_InGameSoundTimer = m_InGameCreditChangeAudioClip.length;
		}
	}

	private void	OnIRLCreditChange()
	{
		if (m_IRLSoundTimer <= 0.0f)
		{
			NGUITools.PlaySound(m_IRLCreditChangeAudioClip);
			m_IRLSoundTimer = m_IRLCreditChangeAudioClip.length;
		}
	}

	private void	SaveInGameCredit(int value)
	{
		PlayerPrefs.SetInt("InGameCredit", value);
	}

	private void	SaveIRLCredit(int value)
	{
		PlayerPrefs.SetInt("IRLCredit", value);
	}

	public override void	RevertSave()
	{
		InGameCredit = m_StartInGameCredit;
		IRLCredit = m_StartIRLCredit;
	}

	/// <summary>
	/// Writes the displayed values, truncated to ints, rather than the targets.
	/// </summary>
	public override void	Save()
	{
		if (m_rInGameCredit != null)
			SaveInGameCredit((int)m_rInGameCredit.Value);
		if (m_rIRLCredit != null)
			SaveIRLCredit((int)m_rIRLCredit.Value);
	}

	/// <summary>
	/// Goes through the setters, so a missing key falls back to the start value and is written back
	/// at once.
	/// </summary>
	public override void	Load()
	{
		InGameCredit = PlayerPrefs.GetInt("InGameCredit", m_StartInGameCredit);
		IRLCredit = PlayerPrefs.GetInt("IRLCredit", m_StartIRLCredit);
	}

	/// <summary>
	/// Syncing the display and the previous whole values means the first Update finds no gap and
	/// plays no sound.
	/// </summary>
	private void	SetCreditRefsToTarget()
	{
		if (m_rInGameCredit != null)
			m_rInGameCredit.Value = m_TargetInGameCredit;
		m_iPrevInGameCredit = m_TargetInGameCredit;

		if (m_rIRLCredit != null)
			m_rIRLCredit.Value = m_TargetIRLCredit;
		m_iPrevIRLCredit = m_TargetIRLCredit;
	}
}
