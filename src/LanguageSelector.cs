using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names the language chosen in NGUI's Localization by its two-letter code, for per-language
/// settings (LanguageScale) and the VO audio folder.
/// </summary>
public static class LanguageSelector
{
	private const string m_kDefaultCode = "en";

	private static readonly Dictionary<string, string> m_LanguageCodes = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
	{
		{ "English", "en" },
	};

	/// <summary>
	/// The code of Localization's current language, e.g. "en" for "English". A language already
	/// named by a two-letter code gives that code; an unknown name gives the name lower-cased, and
	/// no language "en".
	/// </summary>
	public static string GetLanguageCode()
	{
		Localization localization = Localization.instance;
		string language = localization != null ? localization.currentLanguage : null;
		if (string.IsNullOrEmpty(language))
		{
			return m_kDefaultCode;
		}

		string code;
		if (m_LanguageCodes.TryGetValue(language, out code))
		{
			return code;
		}

		return language.ToLowerInvariant();
	}

	/// <summary>
	/// Resources folder of the current language's VO clips, which VOAudio reads as
	/// folder/breed prefix/key: the language code.
	/// </summary>
	public static string GetAudioFolder()
	{
		return GetLanguageCode();
	}
}
