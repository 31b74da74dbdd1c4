using System;
using UnityEngine;

/// <summary>
/// Shows splash objects in sequence while the level loads in the background. After the first pass
/// it cycles within m_CycleBounds until the level is ready.
/// </summary>
public class SplashScreen : MonoBehaviour 
{
	private const int m_StartIdx = 0;

	[Serializable]
	public class C_SplashObject 
	{
		public GameObject	m_Object;
		public float		m_DisplayTime;
	}

	[Serializable]
	public class C_CycleBound
	{
		public int			m_Start = -1;
		public int			m_End = -1;
	}

	public SplashScreen.C_SplashObject[]	m_Objects;
	public bool 							m_PlayOnAwake = true;
	public GameObject                       m_ErrorGUI;
	public UILabel                          m_ErrorLabel;
	public string                           m_LevelToLoad;
	public bool                             m_PreventLoad;
	public C_CycleBound                     m_CycleBounds = new C_CycleBound();
	public bool						        m_UnloadUnusedAssetsOnActivate = true;

	private int               	            m_CurrentObjectIdx = -1;
	private int                             m_PrevObjectIdx = -1;
	private SplashScreen.ESplashScreenStates   m_State;
	private AsyncOperation                  m_AsyncLoader;
	private float                           m_ObjectTime;
	private bool						    m_bSplashComplete;

	/// <summary>
	/// Play this instance.
	/// </summary>
	public void Play () 
	{
		if ( m_State == ESplashScreenStates.Playing )
		{
			return;
		}
      
		m_State = ESplashScreenStates.Playing;
		StartLevelLoading();
	}

	/// <summary>
	/// Pauses this instance.
	/// </summary>
	public void Pause()
	{
		if ( m_State == ESplashScreenStates.Playing )
		{
			m_State = ESplashScreenStates.Paused;
		}
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop()
	{
		if ( m_State != ESplashScreenStates.Stopped )
		{
			Reset();
			m_State = ESplashScreenStates.Stopped;
		}
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		foreach ( C_SplashObject splashObj in m_Objects )
		{
			splashObj.m_Object.SetActive( false );
		}

		m_PrevObjectIdx = -1;
		m_CurrentObjectIdx = m_StartIdx;
		m_ObjectTime = 0.0f;
		m_bSplashComplete = false;
		
		// Out-of-range bounds are clamped to the last object. For example, with 4 objects and
		// bounds -1..-1, cycling uses only index 3.
		if( m_CycleBounds.m_Start < 0 || m_CycleBounds.m_Start > m_Objects.Length - 1 ) 
		{
			m_CycleBounds.m_Start = m_Objects.Length - 1;
		}
		if( m_CycleBounds.m_End < m_CycleBounds.m_Start || m_CycleBounds.m_End < 0 || m_CycleBounds.m_End > m_Objects.Length - 1 ) 
		{
			m_CycleBounds.m_End = m_Objects.Length - 1;
		}
	}

	/// <summary>
	/// Starts this instance.
	/// </summary>
	void Start()
	{
		Reset();

		if ( m_PlayOnAwake )
		{
			Play();
		}
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	void Update()
	{
		switch ( m_State )
		{
			case ESplashScreenStates.Playing:
			
				m_ObjectTime += Time.deltaTime;

				// Is the idx within the current bounds?
				int start = m_bSplashComplete ? m_CycleBounds.m_Start - 1 : -1;
				int end = m_bSplashComplete ? m_CycleBounds.m_End + 1 : m_Objects.Length;

				if( start < m_CurrentObjectIdx && m_CurrentObjectIdx < end ) 
				{
					// If we have moved on then disable the previous object.
					if ( m_PrevObjectIdx != m_CurrentObjectIdx && m_PrevObjectIdx > -1 && m_PrevObjectIdx < m_Objects.Length )
					{
						m_Objects[ m_PrevObjectIdx ].m_Object.SetActive( false );
					}

					// Activate the current object
					m_Objects[ m_CurrentObjectIdx ].m_Object.SetActive( true );

					// Cycle the objects.
					if ( m_ObjectTime >= m_Objects[ m_CurrentObjectIdx ].m_DisplayTime )
					{
						m_ObjectTime = 0.0f;
						// Post-increment: the shown index becomes the previous one, and the next
						// index is shown on the following frame.
						m_PrevObjectIdx = m_CurrentObjectIdx++;
					}
				} 
				else 
				{
					// Go to the next state
					OnSplashComplete();
					
					// Reset, so we get reset from here if Reset gets called again
					m_ObjectTime = 0.0f;
					
					Debug.Log("Finished splash images!");
					
					m_CurrentObjectIdx = m_CycleBounds.m_Start;
				}

				break;

			case ESplashScreenStates.WaitingLevel:

				// With allowSceneActivation false, Unity holds async progress at 0.9, so this
				// means loaded and waiting to activate.
				if ( m_AsyncLoader != null && m_AsyncLoader.progress >= 0.9f && !m_AsyncLoader.allowSceneActivation )
				{
					m_AsyncLoader.allowSceneActivation = true;
					
					if( m_UnloadUnusedAssetsOnActivate ) 
					{
						Resources.UnloadUnusedAssets();
					}

					m_State = ESplashScreenStates.AllDone;
				}
				else
				{
					// Until then the splash objects cycle within m_CycleBounds.
					goto case ESplashScreenStates.Playing;
				}
				
				break;

			default:
				break;
		}
	}

	private void StartLevelLoading()
	{
		// Split the apks in two, and if the user doesn't have the obb file, start the OBB downloader after the two splashes rather
		// than starting the line up level loading, so we can move on to the download.
		bool bStartLineup = true ;
		DownloadObb downloadObb = GetComponent<DownloadObb>() ;
		if( downloadObb != null && !downloadObb.OBBFileExists() ) 
		{
			Debug.Log ("Could not find OBB so will start OBB downloader after the Splashscreens.");
			bStartLineup = false;
		}
		
		
		if ( bStartLineup && m_AsyncLoader == null && !m_PreventLoad )
	  	{	
			Debug.LogWarning("Async Load Started - Do not exit play mode until scene loads - Unity will crash");

			m_AsyncLoader = Application.LoadLevelAsync( m_LevelToLoad );
			if ( m_AsyncLoader != null )
			{
				// Activation is held back so the splash can finish before the new level replaces
				// it.
				m_AsyncLoader.allowSceneActivation = false;
			}
			else
			{
				ShowError( "ERROR" );
			}
		}
	}
	
	private void OnSplashComplete()
	{
		m_bSplashComplete = true;
		
		// If we need to show the obb downloader, do it now
		m_State = ESplashScreenStates.WaitingLevel;
		
		DownloadObb obbDownloader = GetComponent<DownloadObb>();
		if(obbDownloader != null && !obbDownloader.OBBFileExists()) 
		{
			// Stop calls Reset and hides every splash object, so the downloader shows alone.
			Stop();
			obbDownloader.MakeActive();
			// If we use the OBB downloader, also move on to allSet.
			// Internally, the obb downloader will make sure this instance is killed off when that is finished, so we won't need to do anything else here.
 			m_State = ESplashScreenStates.AllDone;
 		}
	}
	
	/// <summary>
	/// Shows the error.
	/// </summary>
	/// <param name="inError">In error.</param>
	public void ShowError( string inError )
    {
		// Hides all splash objects so only the error GUI is visible.
		Reset();

		if( m_ErrorLabel != null ) 
        {
			m_ErrorLabel.text = inError;
        }

        if( m_ErrorGUI != null ) 
        {
            m_ErrorGUI.SetActive( true ); // Activate the GUI element again.
        }
    }
    
    public enum ESplashScreenStates 
    {
        Stopped = 0,
        Paused,
        Playing,
        WaitingLevel,
        AllDone
    }
}
