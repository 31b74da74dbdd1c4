using UnityEngine;

/// <summary>
/// Owns the music source: fades from the playing music to another clip (out over the first half
/// of the fade time, in over the second) and back to the main music, and applies the music and
/// SFX volumes set through UserDataDistributor's MusicVolume / SFXVolume refs. Fades run on real
/// time, so they finish while the game is paused. Like the other managers it lives on the main
/// camera unless the scene places it.
/// </summary>
public class VolumeController : MonoBehaviour
{
	private const string m_kSaveMusicVolumeKey = "MusicVolume";

	/// <summary>
	/// The scene's music; when not set, the clip the music source has at Awake.
	/// </summary>
	public AudioClip m_MainMusic = null;

	/// <summary>
	/// When not set, this object's AudioSource, added if there is none.
	/// </summary>
	public AudioSource m_MusicSource = null;

	private static VolumeController m_Instance;

	private IFRef<float> m_rMusic01;
	private IFRef<float> m_rSFX01;

	private AudioClip m_TargetClip = null;
	private float m_FadeTime = 0.0f;
	/// <summary>
	/// 0 silent to 1 full; scales the music volume.
	/// </summary>
	private float m_FadeLevel = 1.0f;
	private bool m_bFadingOut = false;
	private float m_LastRealTime = 0.0f;
	private float m_SavedMusic01 = -1.0f;

	public static VolumeController instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = Object.FindObjectOfType(typeof(VolumeController)) as VolumeController;
				if (m_Instance == null && Camera.main != null)
				{
					m_Instance = Camera.main.gameObject.AddComponent<VolumeController>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// A null clip fades to silence. Fading to the clip already playing only brings it back up.
	/// </summary>
	public static void FadeTo(AudioClip clip, float fadeTime)
	{
		if (instance != null)
		{
			instance.StartFade(clip, fadeTime);
		}
	}

	public static void FadeToMain(float fadeTime)
	{
		if (instance != null)
		{
			instance.StartFade(instance.m_MainMusic, fadeTime);
		}
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}

		if (m_MusicSource == null)
		{
			m_MusicSource = GetComponent<AudioSource>();
			if (m_MusicSource == null)
			{
				m_MusicSource = gameObject.AddComponent<AudioSource>();
			}
		}

		if (m_MainMusic == null)
		{
			m_MainMusic = m_MusicSource.clip;
		}

		m_MusicSource.loop = true;
		m_TargetClip = m_MainMusic;
		if (m_MainMusic != null && !m_MusicSource.isPlaying)
		{
			m_MusicSource.clip = m_MainMusic;
			m_MusicSource.Play();
		}

		m_LastRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The saved music volume (full by default) and NGUI's sound volume start the two refs.
	/// </summary>
	private void Start()
	{
		m_rMusic01 = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.MusicVolume) as IFRef<float>;
		m_rSFX01 = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.SFXVolume) as IFRef<float>;

		m_SavedMusic01 = PlayerPrefs.GetFloat(m_kSaveMusicVolumeKey, 1.0f);
		if (m_rMusic01 != null)
		{
			m_rMusic01.Value = m_SavedMusic01;
		}
		if (m_rSFX01 != null)
		{
			m_rSFX01.Value = NGUITools.soundVolume;
		}

		ApplyVolumes();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	private void StartFade(AudioClip clip, float fadeTime)
	{
		m_TargetClip = clip;
		m_FadeTime = Mathf.Max(fadeTime, 0.0f);

		bool bSameClip = m_MusicSource.clip == clip && (clip == null || m_MusicSource.isPlaying);
		m_bFadingOut = !bSameClip;

		if (m_FadeTime <= 0.0f)
		{
			if (m_bFadingOut)
			{
				SwitchClip();
			}
			m_FadeLevel = 1.0f;
			ApplyVolumes();
		}
	}

	private void SwitchClip()
	{
		m_bFadingOut = false;
		m_MusicSource.Stop();
		m_MusicSource.clip = m_TargetClip;
		if (m_TargetClip != null)
		{
			m_MusicSource.Play();
		}
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = now - m_LastRealTime;
		m_LastRealTime = now;

		float step = m_FadeTime > 0.0f ? dt / (m_FadeTime * 0.5f) : 1.0f;
		if (m_bFadingOut)
		{
			m_FadeLevel -= step;
			if (m_FadeLevel <= 0.0f)
			{
				m_FadeLevel = 0.0f;
				SwitchClip();
			}
		}
		else if (m_FadeLevel < 1.0f)
		{
			m_FadeLevel = Mathf.Min(m_FadeLevel + step, 1.0f);
		}

		ApplyVolumes();
	}

	/// <summary>
	/// A changed music volume is saved; the SFX volume goes to NGUI, which keeps it.
	/// </summary>
	private void ApplyVolumes()
	{
		float music01 = 1.0f;
		if (m_rMusic01 != null)
		{
			music01 = Mathf.Clamp01(m_rMusic01.Value);
			if (music01 != m_SavedMusic01)
			{
				m_SavedMusic01 = music01;
				PlayerPrefs.SetFloat(m_kSaveMusicVolumeKey, music01);
			}
		}

		if (m_rSFX01 != null && Mathf.Clamp01(m_rSFX01.Value) != NGUITools.soundVolume)
		{
			NGUITools.soundVolume = Mathf.Clamp01(m_rSFX01.Value);
		}

		m_MusicSource.volume = music01 * m_FadeLevel;
	}
}
