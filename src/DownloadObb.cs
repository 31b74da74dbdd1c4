/*
 * Gets the Android expansion (OBB) file in place, then loads the main scene behind a loading
 * screen. Once made active, Update drives a state machine. In Default it polls for the main OBB,
 * showing the downloader GUI when it is missing and starting LoadOBB when present. A click on
 * DownloadButton starts the fetch plus a coroutine that polls every half second until the file
 * appears. LoadOBB reads the file through WWW, then OnOBBLoaded starts the scene load with
 * activation held until Update releases it near completion. Failures move to Error and hand a
 * message to the SplashScreen on the same object.
 */
using System.Collections;
using UnityEngine;

public class DownloadObb : MonoBehaviour
{
	/// <summary>
	/// Update has no case for AllDone or Error, so once reached nothing further happens.
	/// </summary>
	public enum eDownloaderState{ Default, WaitingInput, Downloading, LoadingOBB, LoadingLevel, AllDone, Error };

	/// <summary>
	/// Update does nothing until MakeActive sets this, either from Start or from another caller.
	/// </summary>
	private bool m_IsActive = false;
	private string m_FullLog = "";

	public string m_MainSceneName = "Puppy_Parlour_Main";
	public bool m_UnloadUnusedAssetsOnActivate = true;
	public GameObject m_OBBDownloaderGUI;
	public GameObject m_OBBLoadingGUI;
	public UILabel m_OBBLoadingCountLabel;
	public UISlider m_ProgressBar;
	public bool m_ActivateOnStart = true;

	private AsyncOperation m_AsyncLoader;

	private eDownloaderState m_CurrentState = eDownloaderState.Default;
	private string m_ExpPath;
	private bool m_IsWaitingOBB;
	/// <summary>
	/// Guards LoadOBB so the OBB is loaded only once, however many times the coroutine is started.
	/// </summary>
	private bool m_IsLoadingLevelFromOBB;
	private string m_MainPath;

	/// <summary>
	/// Keeps the downloader GUI from being shown again while Default keeps polling.
	/// </summary>
	private bool m_IsShowingGUI = false;

	/// <summary>
	/// Starts at -1 so the first UpdateProgressBar call writes, even for 0.
	/// </summary>
	private float m_PrevProgressValue = -1.0f;

	/// <summary>
	/// Awake links this value to m_ProgressBar, and UpdateProgressBar moves the bar by writing it.
	/// </summary>
	private IFRef<float> m_rProgressBar = new IFRef<float>(0.0f);

	void Awake()
	{
		if ( m_ProgressBar != null )
		{
			GUISliderLink.SetLink( m_rProgressBar, m_ProgressBar );
		}
	}

	// Use this for initialization
	void Start()
	{
		if ( m_ActivateOnStart )
		{
			MakeActive();
		}

		UpdateProgressBar( 0.0f );
	}

	/// <summary>
	/// Skips the write when no slider is set or the value has not changed.
	/// </summary>
	void UpdateProgressBar( float inValue )
	{
		if ( m_ProgressBar != null )
		{
			if ( inValue != m_PrevProgressValue )
			{
				m_rProgressBar.Value = inValue;
				m_PrevProgressValue = inValue;
			}
		}
	}

	public void MakeActive()
	{
		m_IsActive = true;
		Log( "-->0. Activating the DownloadObb" );
	}

	/// <summary>
	/// Appends each line to m_FullLog and prints it with an OBB: prefix.
	/// </summary>
	void Log( string t )
	{
		m_FullLog += t + "\n";
		print( "OBB: " + t );
	}

	/// <summary>
	/// Hides both GUIs and asks a SplashScreen on this same object, if there is one, to show an
	/// error; the text passed on is always ERROR.
	/// </summary>
	void ShowErrorInSplash( string inError )
	{
		if ( m_OBBDownloaderGUI != null )
		{
			m_OBBDownloaderGUI.SetActive( false );
		}
		if ( m_OBBLoadingGUI != null )
		{
			m_OBBLoadingGUI.SetActive( false );
		}

		SplashScreen splash = GetComponent( typeof( SplashScreen ) ) as SplashScreen;
		if ( splash != null )
		{
			splash.ShowError( "ERROR" );
		}
	}

	// Update is called once per frame
	void Update()
	{
		if ( !m_IsActive )
			return;

		switch ( m_CurrentState )
		{
			case eDownloaderState.Default:
				// Polled every frame while in Default, so a missing storage path is logged again
				// each frame until it appears.
				m_ExpPath = GooglePlayDownloader.GetExpansionFilePath();

				if ( m_ExpPath == null )
				{
					Log( "-->WARNING: GooglePlayDownloader.GetExpansionFilePath() returned null!" );
					GUI.Label( new Rect( 10, 10, Screen.width - 10, 20 ), "External storage is not available!" );
				}
				else
				{
					m_MainPath = GooglePlayDownloader.GetMainOBBPath( m_ExpPath );

					if ( m_MainPath == null && !m_IsShowingGUI )
					{
						Log( "----1a. No OBB found so trying to show the GUI!" );

						if ( m_OBBDownloaderGUI != null )
						{
							m_OBBDownloaderGUI.SetActive( true );
							m_IsShowingGUI = true;
							m_CurrentState = eDownloaderState.WaitingInput;
						}
						else
						{
							Debug.LogWarning( "Can't find GUI object for OBB Downloader! Set it up in the scene please" );
						}
					}

					// LoadOBB sets LoadingOBB at once, because a coroutine runs to its first yield
					// inside StartCoroutine, so Default is left on this same frame.
					if ( m_MainPath != null && !m_IsLoadingLevelFromOBB )
					{
						Log( "----1b. Already found OBB so start loading main scene!" );
						Log( "-->expPath = " + m_ExpPath );
						Log( "-->Main = " + m_MainPath );
						// Logs only the part of the main path after the expansion path prefix.
						Log( "-->Main = " + m_MainPath.Substring( m_ExpPath.Length ) );

						if ( m_OBBLoadingGUI != null )
						{
							m_OBBLoadingGUI.SetActive( true );
						}
						StartCoroutine( LoadOBB() );
					}
				}
			break;

			case eDownloaderState.WaitingInput:
				break;
			
			case eDownloaderState.Downloading:
				break;
			
			case eDownloaderState.LoadingOBB:
				break;
			
			case eDownloaderState.LoadingLevel:
				if ( m_AsyncLoader != null )
				{
					// With allowSceneActivation false the async load stops at 0.9, so reaching it
					// means the scene is ready. Activation and the optional asset unload then
					// happen once, and AllDone stops further handling.
					if ( m_AsyncLoader.progress >= 0.9f && !m_AsyncLoader.allowSceneActivation )
					{
						UpdateProgressBar( 1.0f );

						m_AsyncLoader.allowSceneActivation = true;
						if ( m_UnloadUnusedAssetsOnActivate )
						{
							Resources.UnloadUnusedAssets();
						}

						m_CurrentState = eDownloaderState.AllDone;
					}
					else
					{
						// Until then the raw progress, from 0 up to 0.9, drives the bar.
						UpdateProgressBar( m_AsyncLoader.progress );
					}
				}
				break;
		}
	}

	public void OnDownloadButtonClick()
	{
		Log( "----Downloader starting fetching the OBB!" );
		GooglePlayDownloader.FetchOBB ();

		StartCoroutine( DownloadingOBB() );
	}

	/// <summary>
	/// Polls every half second with no time limit until the main OBB path appears, stores it in
	/// m_MainPath and then loads it.
	/// </summary>
	protected IEnumerator DownloadingOBB()
	{
		m_CurrentState = eDownloaderState.Downloading;

		Log( "-->2.Waiting for OBB to download!" );
		string mainPath = null;
		do{
			yield return new WaitForSeconds(0.5f);
			m_MainPath = mainPath = GooglePlayDownloader.GetMainOBBPath(m_ExpPath);
		}while (mainPath == null);

		StartCoroutine( LoadOBB() );
	}

	protected IEnumerator LoadOBB()
	{
		m_CurrentState = eDownloaderState.LoadingOBB;

		if ( !m_IsLoadingLevelFromOBB )
		{
			if ( m_OBBDownloaderGUI != null )
			{
				m_OBBDownloaderGUI.SetActive( false );
			}

			if ( m_OBBLoadingGUI != null )
			{
				m_OBBLoadingGUI.SetActive( true );
			}

			m_IsLoadingLevelFromOBB = true;
			string uri = "file://" + m_MainPath;
			Log( "-->3. Starting to load the OBB: " + uri );
			// Version 0 is passed to the cache lookup, and progress is mirrored to the bar each
			// frame until done.
			WWW www = WWW.LoadFromCacheOrDownload( uri, 0 );
			while ( !www.isDone )
			{
				Log( "Loading OBB with progress: " + www.progress );
				UpdateProgressBar( www.progress );
				yield return null;
			}

			if ( !string.IsNullOrEmpty( www.error ) )
			{
				Log( "---www error: " + www.error );
				m_CurrentState = eDownloaderState.Error;
				ShowErrorInSplash( "ERROR" );
			}
			else
			{
				UpdateProgressBar( 1.0f );
				OnOBBLoaded();
			}
		}
	}

	protected void OnOBBLoaded()
	{
		Log( "-->4.Starting to load the main level!" );
		
		// A second call while a load is already running does nothing.
		if(m_AsyncLoader == null)
		{
			Log( "Async Load Started - Do not exit play mode until scene loads - Unity will crash" );
			m_AsyncLoader = Application.LoadLevelAsync( m_MainSceneName );

			if(m_AsyncLoader != null)
			{
				// Holding activation lets Update fill the bar to 1 before the scene switches.
				m_AsyncLoader.allowSceneActivation = false;
				m_CurrentState = eDownloaderState.LoadingLevel;

				if ( m_OBBLoadingCountLabel != null )
				{
					m_OBBLoadingCountLabel.text = "2/2";
				}
			}
			else
			{
				Log("WARNING: Couldn't start loading level via m_AsyncLoader");
				m_CurrentState = eDownloaderState.Error;
				ShowErrorInSplash( "ERROR" );
			}
		}
	}

	/// <summary>
	/// Receives clicks sent to this object and acts only while waiting for input, dispatching on
	/// the name of the object UICamera last hit.
	/// </summary>
	void OnClick()
	{
		if ( m_CurrentState != eDownloaderState.WaitingInput )
			return;

		GameObject go = UICamera.lastHit.transform.gameObject;
		switch ( go.name )
		{
			case "DownloadButton":
				OnDownloadButtonClick();
				break;
		}
	}

	/// <summary>
	/// Runs the same check Default polls without changing any state, returning false when storage
	/// or the main OBB is missing.
	/// </summary>
	public bool OBBFileExists()
	{
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if ( expPath != null )
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath( expPath );
			return ( mainPath != null );
		}
		else
		{
			return false;
		}
	}
}
