/*
 * Shows a frame-rate readout on two child labels: the average of the last few counted frames, and
 * the lowest and highest rates seen after a warm-up time. Start finds the labels and sizes the
 * sample buffer, or disables the component. Update samples each frame and rewrites both labels
 * each time the buffer fills.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	/// <summary>
	/// Frames averaged per label update; it must be at least 1, since Start makes the buffer this
	/// long.
	/// </summary>
	public int m_SamplesPerUpdate = 3;
	public float m_TimePassedBeforeStartMinMax = 5.0f;
	public bool m_IgnoreMaxFPS = true;
	/// <summary>
	/// With m_IgnoreMaxFPS set, frames at or above this rate are not counted at all, so exactly 50
	/// is dropped.
	/// </summary>
	public float m_MaxFPSLimit = 50.0f;
	public bool m_OnlyInDebugBuild = true;

	private float m_UpdateStep;
	private UILabel m_FPSLabel;
	private UILabel m_FPSMinMaxLabel;
	private int m_CurrentSampleIndex = 0;
	private float m_MaxFPS = 0;
	/// <summary>
	/// Sentinels that the first counted frame after warm-up replaces; until then the label shows
	/// [999.00, 0.00].
	/// </summary>
	private float m_MinFPS = 999;
	private bool m_LogMinMax = false;

	private float[] m_Samples;

	// Use this for initialization
	void Start()
	{
		if ( m_OnlyInDebugBuild && !Debug.isDebugBuild )
		{
			enabled = false;
			return;
		}

		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach ( UILabel label in labels )
		{
			if ( label.name == "FPS_Average" )
			{
				m_FPSLabel = label;
			}
			else if ( label.name == "FPS_MinMax" )
			{
				m_FPSMinMaxLabel = label;
			}
		}

		if ( m_FPSLabel == null || m_FPSMinMaxLabel == null )
		{
			Debug.Log( "FPS couldn't find the labels to use! Disabling FPS!" );
			enabled = false;
		}
		else
		{
			m_Samples = new float[ m_SamplesPerUpdate ];
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// E.g. a 0.025 s frame gives 40.
		float fps = 1.0f / Time.deltaTime;

		if ( !m_IgnoreMaxFPS || fps < m_MaxFPSLimit )
		{
			m_Samples[ m_CurrentSampleIndex ] = fps;

			// The frame that passes the warm-up time only turns tracking on and is not counted in
			// min/max.
			if ( !m_LogMinMax )
			{
				if ( Time.time >= m_TimePassedBeforeStartMinMax )
				{
					m_LogMinMax = true;
				}
			}
			else
			{
				m_MinFPS = Mathf.Min( fps, m_MinFPS );
				m_MaxFPS = Mathf.Max( fps, m_MaxFPS );
			}

			if ( m_CurrentSampleIndex == m_Samples.Length - 1 )
			{
				float fpsAverage = 0;
				for ( int i = 0; i < m_Samples.Length; ++i )
				{
					fpsAverage += m_Samples[ i ];
				}

				// E.g. samples 30, 40 and 50 give 120 / 3 = 40.00.
				fpsAverage /= m_SamplesPerUpdate;

				m_FPSLabel.text = fpsAverage.ToString( "0.00" );
				m_FPSMinMaxLabel.text = "[" + m_MinFPS.ToString( "0.00" ) + ", " + m_MaxFPS.ToString( "0.00" ) + "]";

				m_CurrentSampleIndex = 0;
			}
			else
			{
				// Never reached with one sample per update, so the index stays 0 and every counted
				// frame updates the labels.
				++m_CurrentSampleIndex;
			}
		}
	}

	/// <summary>
	/// Resets to the sentinels so the next counted frame sets both values again.
	/// </summary>
	public void ClearMinMax()
	{
		m_MinFPS = 999;
		m_MaxFPS = 0;
	}
}
