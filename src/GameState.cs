/*
 * Pauses the game by setting Time.timeScale to zero through a lazily created single instance.
 */
using UnityEngine;

public class GameState : ScriptableObject
{
	public static bool				Paused
	{
		get { return Instance.m_Paused; }
		set { Instance.SetPaused(value); }
	}

	static private GameState		m_Instance = null;
	static public GameState			Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = ScriptableObject.CreateInstance<GameState>();
			return m_Instance;
		}
	}

	void				Awake()
	{
		if (m_Instance != null)
			Debug.LogError("Two instances of GameState found");
		m_Instance = this;
	}

	/// <summary>
	/// Repeat calls are ignored, so a second pause cannot overwrite the cached time scale with
	/// zero.
	/// </summary>
	void				SetPaused(bool value)
	{
		if (m_Paused == value)
			return;

		if (value)
		{
			m_TimeScaleCache = Time.timeScale;
			Time.timeScale = 0.0f;
		}
		else
		{
			Time.timeScale = m_TimeScaleCache;
		}

		m_Paused = value;
	}

	private bool	m_Paused;
	private float	m_TimeScaleCache = 1.0f;
}
