/*
 * Scales this object by a per-language factor once after Start and again after each enable, always
 * from the scale captured in Start, so repeated enables never compound.
 */
using UnityEngine;
using System;

public class LanguageScale : MonoBehaviour
{
	[Serializable]
	public class C_LanguageScaleInfo
	{
		public string m_LanguageKey = string.Empty;
		public float m_Scale = 1.0f;
	}

	public C_LanguageScaleInfo[] m_Scales;
	
	private bool m_bRequiresScale = false;
	private Vector3 m_OriginalScale = Vector3.one;

	void Start()
	{
		m_OriginalScale = transform.localScale;
		m_bRequiresScale = true;
	}

	void OnEnable()
	{
		m_bRequiresScale = true;
	}

	void Update()
	{
		if ( m_bRequiresScale )
		{
			string key = LanguageSelector.GetLanguageCode();
			ScaleToLanguage( key );
			m_bRequiresScale = false;
		}
	}

	private void ScaleToLanguage( string langKey )
	{
		foreach ( C_LanguageScaleInfo info in m_Scales )
		{
			// Keys match case-insensitively and the first match wins; with no match, the current
			// scale stays as it is.
			if ( info.m_LanguageKey.Equals( langKey, StringComparison.OrdinalIgnoreCase ) )
			{
				transform.localScale = m_OriginalScale * info.m_Scale;
				return;
			}
		}
	}
}
