using UnityEngine;

/// <summary>
/// Inspectable object of a mini game: registers itself as the game's GameInfo, forwards GUI clicks
/// and presses to the game, and keeps the game's results. Score, Round and TimePlayed belong to the
/// current game; HighScore, BestRound and BestTimePlayed only change when submitted, so they stay
/// fixed during play, and are saved under the object name.
/// </summary>
public class MiniGameInfo : InspectableObjectInfo
{
	private const string m_kSaveHighScoreKey = "HighScore";
	private const string m_kSaveBestRoundKey = "BestRound";
	private const string m_kSaveBestTimePlayedKey = "BestTimePlayed";

	public MiniGameMain m_MiniGameMain;

	private int m_Score;
	private int m_HighScore;
	private int m_Round;
	private int m_BestRound;
	private float m_TimePlayed;
	private float m_BestTimePlayed;

	public int Score
	{
		get { return m_Score; }
		set { m_Score = value; }
	}

	public int HighScore
	{
		get { return m_HighScore; }
	}

	public int Round
	{
		get { return m_Round; }
		set { m_Round = value; }
	}

	public int BestRound
	{
		get { return m_BestRound; }
	}

	public float TimePlayed
	{
		get { return m_TimePlayed; }
		set { m_TimePlayed = value; }
	}

	/// <summary>
	/// Keyed by the game's name when one is linked, else by this object's name.
	/// </summary>
	public override string GameKey
	{
		get { return m_MiniGameMain != null ? m_MiniGameMain.name : gameObject.name; }
	}

	/// <summary>
	/// Keeps the score when it beats the high score, saving at once with bSave. True for a new
	/// high score; an equal score is not one.
	/// </summary>
	public bool SubmitHighScore(bool bSave = false)
	{
		if (m_Score <= m_HighScore)
			return false;

		m_HighScore = m_Score;
		if (bSave)
		{
			Save();
		}
		return true;
	}

	/// <summary>
	/// Keeps the round when it beats the best round; true when it did.
	/// </summary>
	public bool SubmitBestRound()
	{
		if (m_Round <= m_BestRound)
			return false;

		m_BestRound = m_Round;
		return true;
	}

	/// <summary>
	/// Keeps the time played when it beats the best time; true when it did.
	/// </summary>
	public bool SubmitBestTimePlayed()
	{
		if (m_TimePlayed <= m_BestTimePlayed)
			return false;

		m_BestTimePlayed = m_TimePlayed;
		return true;
	}

	protected override void Start()
	{
		base.Start();
		if (m_MiniGameMain != null)
		{
			m_MiniGameMain.GameInfo = this;
		}
	}

	public override void OnClick()
	{
		base.OnClick();
		if (m_MiniGameMain != null)
		{
			m_MiniGameMain.OnClick(UICamera.lastHit.transform.gameObject);
		}
	}

	public override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (m_MiniGameMain != null)
		{
			m_MiniGameMain.OnPress(UICamera.lastHit.transform.gameObject, isPressed);
		}
	}

	public override void RevertSave()
	{
		base.RevertSave();
		PlayerPrefs.DeleteKey(SaveKey + m_kSaveHighScoreKey);
		PlayerPrefs.DeleteKey(SaveKey + m_kSaveBestRoundKey);
		PlayerPrefs.DeleteKey(SaveKey + m_kSaveBestTimePlayedKey);
		m_HighScore = 0;
		m_BestRound = 0;
		m_BestTimePlayed = 0.0f;
	}

	public override void Save()
	{
		base.Save();
		PlayerPrefs.SetInt(SaveKey + m_kSaveHighScoreKey, m_HighScore);
		PlayerPrefs.SetInt(SaveKey + m_kSaveBestRoundKey, m_BestRound);
		PlayerPrefs.SetFloat(SaveKey + m_kSaveBestTimePlayedKey, m_BestTimePlayed);
	}

	/// <summary>
	/// The results are read before the level, since a level change on load saves everything.
	/// </summary>
	public override void Load()
	{
		m_HighScore = PlayerPrefs.GetInt(SaveKey + m_kSaveHighScoreKey, 0);
		m_BestRound = PlayerPrefs.GetInt(SaveKey + m_kSaveBestRoundKey, 0);
		m_BestTimePlayed = PlayerPrefs.GetFloat(SaveKey + m_kSaveBestTimePlayedKey, 0.0f);
		base.Load();
	}
}
