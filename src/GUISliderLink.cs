using UnityEngine;

/// <summary>
/// Two-way binding between a UISlider and a float Ref.
/// </summary>
public class GUISliderLink : MonoBehaviour 
{
	private IFRef<float>				m_RefLink;

	private UISlider					m_Slider;

	/// <summary>
	/// Sets the link.
	/// </summary>
	/// <returns><c>true</c>, if link was set, <c>false</c> otherwise.</returns>
	/// <param name="refObject">Reference object.</param>
	/// <param name="slider">Slider.</param>
	static public bool SetLink( IFRef<float> refObject, UISlider slider )
	{
		// Passing an existing slider replaces its link and does not add a second component.
		if ( refObject != null && slider != null )
		{
			GUISliderLink sliderLink = slider.GetComponent< GUISliderLink >();
			if ( sliderLink == null )
			{
				sliderLink = slider.gameObject.AddComponent< GUISliderLink >();
			}

			sliderLink.m_RefLink = refObject;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () 
	{
		m_Slider = GetComponent< UISlider >();

		if( m_Slider == null )
		{
			enabled = false;
			return;
		}

		// AddComponent runs Awake before SetLink assigns m_RefLink, so this usually finds no link.
		// Update syncs the slider on the next frame instead.
		if( m_RefLink != null )
		{
			m_Slider.sliderValue = m_RefLink.Value;
		}
	}

	/// <summary>
	/// Keeps the slider and the linked value in sync.
	/// </summary>
	void Update()
	{
		if ( m_RefLink != null )
		{
			// The user's drag sets the value. At all other times the value drives the slider.
			if ( m_Slider.IsDragging )
			{
				m_RefLink.Value = m_Slider.sliderValue;
			}
			else
			{
				m_Slider.sliderValue = m_RefLink.Value;
			}
		}
	}
}
