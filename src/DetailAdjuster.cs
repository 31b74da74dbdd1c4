/*
 * Picks and applies a graphics detail profile on Android when the component is enabled. It first
 * logs the device's SystemInfo. It then walks the Low, Mid and High rule lists in that order: the
 * first list holding any matching rule decides the profile, and AndroidDefault is used when none
 * match. Each rule reads one SystemInfo value and tests it as a bool, a number or a list of name
 * fragments. The chosen DetailSetting sets the quality level and may change the screen resolution,
 * swap UIAtlas textures from Resources and tune each FurLayerManager. It is then kept in
 * CurrentDetailSetting.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetailAdjuster : MonoBehaviour
{
	public enum eAndroidLevel { Low, Mid, High };

	/// <summary>
	/// Each entry names the SystemInfo property CheckAndroidRule reads. deviceModel, the
	/// graphicsDevice vendor, name and version, and processorType fill the string slot. The
	/// supports flags other than supportsStencil fill the bool slot, and the rest fill the int
	/// slot.
	/// </summary>
	public enum eSystemSetting
	{
		deviceModel,
		graphicsDeviceVendor,
		graphicsDeviceName,
		graphicsDeviceVersion,
		graphicsMemorySize,
		graphicsPixelFillrate,
		graphicsShaderLevel,
		maxTextureSize,
		processorCount,
		processorType,
		supportedRenderTargetCount,
		supportsAccelerometer,
		supportsComputeShaders,
		supportsGyroscope,
		supportsInstancing,
		supportsRenderTextures,
		supportsShadows,
		supportsStencil,
		supportsVertexPrograms,
		systemMemorySize
	}

	/// <summary>
	/// Greater and Smaller are strict, so a limit equal to the reading fails both.
	/// </summary>
	public enum eIntComparison { Greater, Smaller, Equals };
	/// <summary>
	/// True makes a bool rule match when the feature is present, False when it is absent.
	/// </summary>
	public enum eBoolComparison { False, True };
	/// <summary>
	/// Chooses which of the three readings a rule compares, so it must fit the chosen
	/// SystemSetting; a slot that was not read still holds its default of false, -1 or an empty
	/// string.
	/// </summary>
	public enum eRuleType { boolRule, intRule, stringRule };

	/// <summary>
	/// Names a texture under a Resources folder that replaces the main texture of the UIAtlas on
	/// m_Atlas.
	/// </summary>
	[System.Serializable]
	public class AtlasTextureOverride
	{
		public GameObject m_Atlas;
		public string m_ReplacementTextureName;
	}

	/// <summary>
	/// One detail profile. The m_Override flags gate which groups of the fields below
	/// ApplyDetailSetting uses, while the quality level is applied every time.
	/// </summary>
	[System.Serializable]
	public class DetailSetting
	{
		public bool m_OverrideResolution;
		public bool m_OverrideAtlases;
		public bool m_OverrideFurManager;
		public bool m_UseLowResDogModel;

		/// <summary>
		/// One-based: ApplyDetailSetting subtracts one, so 3 selects QualitySettings index 2. It
		/// must lie between 1 and the number of quality levels.
		/// </summary>
		public int m_QualitySetting = 3;
		/// <summary>
		/// Read only when m_OverrideResolution is set; the resolution is then applied full screen.
		/// </summary>
		public int m_ResolutionOverrideX = -1;
		public int m_ResolutionOverrideY = -1;
		public List<AtlasTextureOverride> m_AtlasOverrides = new List<AtlasTextureOverride>();
		public int m_FurMaxLayers = 6;
		public float m_FurAlphaTextureScale = 1.0f;
		public bool m_FurUsesNegativeRendering = true;
	}

	/// <summary>
	/// One test against the device. Limit is read only by int rules, BoolComparison only by bool
	/// rules, and Names, a comma-separated list, only by string rules.
	/// </summary>
	[System.Serializable]
	public class AndroidRule
	{
		public eSystemSetting SystemSetting;
		public eIntComparison Comparison;
		public eBoolComparison BoolComparison;
		public float Limit;
		public string Names;
		public eRuleType RuleType;
	}

	static DetailAdjuster s_Instance;

	/// <summary>
	/// Returns the instance registered in Awake, or searches the loaded scene if Awake has not run
	/// yet; it stays null when no DetailAdjuster exists.
	/// </summary>
	public static DetailAdjuster Instance
	{ 
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType( typeof( DetailAdjuster ) ) as DetailAdjuster;
			}
			return s_Instance;
		}
	}

	public bool m_UseDebugSettings = false;
	public DetailSetting DebugSettings;
	public DetailSetting DefaultIOS, iPhone4, iPhone4S, iPhone5, iPhone5C, iPhone5S, iPodTouch4, iPodTouch5, iPad2, iPad3, iPad4, iPadMini;
	public eAndroidLevel AndroidDefault = eAndroidLevel.Low;
	public DetailSetting AndroidLow, AndroidMid, AndroidHigh;
	public List<AndroidRule> AndroidLowRules = new List<AndroidRule>();
	public List<AndroidRule> AndroidMidRules = new List<AndroidRule>();
	public List<AndroidRule> AndroidHighRules = new List<AndroidRule>();

	public DetailSetting CurrentDetailSetting{ get; set; }

	// Use this for initialization
	void Awake()
	{
		// Registering here lets Instance skip the scene search.
		s_Instance = this;
	}

	/// <summary>
	/// Runs the selection each time the component becomes enabled and switches itself off straight
	/// away, since it needs no per-frame work; enabling it again repeats the whole selection.
	/// </summary>
	void OnEnable()
	{
		enabled = false;
		SetQualitySettingsForAndroid();
	}

	/// <summary>
	/// Applies the profile in a fixed order: quality level first, then resolution, atlas textures
	/// and fur, and last records it as CurrentDetailSetting.
	/// </summary>
	void ApplyDetailSetting( DetailSetting inSetting )
	{
		int qualitySetting = inSetting.m_QualitySetting;
		Debug.Log( "Using Quality Setting: " + QualitySettings.names[qualitySetting - 1] );
		// The second argument applies expensive changes such as anti-aliasing at once.
		QualitySettings.SetQualityLevel( qualitySetting - 1, true );

		if ( inSetting.m_OverrideResolution )
		{
			Screen.SetResolution( inSetting.m_ResolutionOverrideX, inSetting.m_ResolutionOverrideY, true );
			Debug.Log( "Set resolution to: " + inSetting.m_ResolutionOverrideX + "/" + inSetting.m_ResolutionOverrideY );
		}

		if ( inSetting.m_OverrideAtlases )
		{
			for ( int i = 0; i < inSetting.m_AtlasOverrides.Count; ++i )
			{
				GameObject atlas = inSetting.m_AtlasOverrides[ i ].m_Atlas;
				// Entries without an atlas or a replacement name are skipped, as are atlases
				// lacking a UIAtlas component or a current texture.
				if ( atlas != null && !string.IsNullOrEmpty( inSetting.m_AtlasOverrides[ i ].m_ReplacementTextureName ) )
				{
					UIAtlas uiAtlas = atlas.GetComponent<UIAtlas>();
					if ( uiAtlas != null && uiAtlas.spriteMaterial.mainTexture != null )
					{
						Debug.Log( "Replacing texture for UIAtlas: " + atlas.name + " to be:" + inSetting.m_AtlasOverrides[ i ].m_ReplacementTextureName );
						// The current texture is unloaded before the replacement is loaded, so the
						// two are not in memory at the same time.
						Resources.UnloadAsset( uiAtlas.spriteMaterial.mainTexture );
						// Loads by a path relative to a Resources folder; on a failed load the
						// material's texture reference is left as it was and only a warning is
						// logged.
						Texture2D replacementTexture = Resources.Load( inSetting.m_AtlasOverrides[ i ].m_ReplacementTextureName ) as Texture2D;
						if ( replacementTexture != null )
						{
							uiAtlas.spriteMaterial.mainTexture = replacementTexture;
						}
						else
						{
							Debug.LogWarning( "Could not load Atlas replacement texture from Resources with name:" + inSetting.m_AtlasOverrides[ i ].m_ReplacementTextureName );
						}
					}
				}
			}
		}

		if ( inSetting.m_OverrideFurManager )
		{
			// Only FurLayerManagers present when the profile is applied are changed; ones created
			// later keep their own values.
			FurLayerManager[] managers = FindObjectsOfType( typeof( FurLayerManager ) ) as FurLayerManager[];
			foreach ( FurLayerManager manager in managers )
			{
				manager.m_MaxLayers = inSetting.m_FurMaxLayers;
				manager.m_AlphaTextureScale = inSetting.m_FurAlphaTextureScale;
				manager.m_UseNegativeFurRendering = inSetting.m_FurUsesNegativeRendering;
			}
		}

		CurrentDetailSetting = inSetting;
	}

	void SetQualitySettingsForAndroid()
	{
		// The log covers more fields than any rule can test, such as deviceName and the graphics
		// IDs.
		string logString = "=== ANDROID SYSTEM INFO: ===";
		logString += "\n ===deviceModel:" + SystemInfo.deviceModel;
		logString += "\n ===deviceName:" + SystemInfo.deviceName;
		logString += "\n ===graphicsDeviceID:" + SystemInfo.graphicsDeviceID;
		logString += "\n ===graphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor;
		logString += "\n ===graphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID;
		logString += "\n ===graphicsDeviceName:" + SystemInfo.graphicsDeviceName;
		logString += "\n ===graphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion;
		logString += "\n ===graphicsMemorySize:" + SystemInfo.graphicsMemorySize;
		logString += "\n ===graphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate;
		logString += "\n ===graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel;
		logString += "\n ===maxTextureSize:" + SystemInfo.maxTextureSize;
		logString += "\n ===processorCount:" + SystemInfo.processorCount;
		logString += "\n ===processorType:" + SystemInfo.processorType;
		logString += "\n ===supportedRenderTargetCount:" + SystemInfo.supportedRenderTargetCount;
		logString += "\n ===supportsAccelerometer:" + SystemInfo.supportsAccelerometer;
		logString += "\n ===supportsComputeShaders:" + SystemInfo.supportsComputeShaders;
		logString += "\n ===supportsGyroscope:" + SystemInfo.supportsGyroscope;
		logString += "\n ===supportsInstancing:" + SystemInfo.supportsInstancing;
		logString += "\n ===supportsRenderTextures:" + SystemInfo.supportsRenderTextures;
		logString += "\n ===supportsShadows:" + SystemInfo.supportsShadows;
		logString += "\n ===supportsStencil:" + SystemInfo.supportsStencil;
		logString += "\n ===supportsVertexPrograms:" + SystemInfo.supportsVertexPrograms;
		logString += "\n ===systemMemorySize:" + SystemInfo.systemMemorySize;

		Debug.Log( logString );

		// One matching rule is enough, and the lists run Low, Mid, High, so a device matching
		// rules in several lists gets the lowest of them; an empty list never matches.
		for ( int i = 0; i < AndroidLowRules.Count; ++i )
		{
			if ( CheckAndroidRule( AndroidLowRules[ i ] ) )
			{
				ApplyDetailSetting( AndroidLow );
				return;
			}
		}

		for ( int i = 0; i < AndroidMidRules.Count; ++i )
		{
			if ( CheckAndroidRule( AndroidMidRules[ i ] ) )
			{
				ApplyDetailSetting( AndroidMid );
				return;
			}
		}

		for ( int i = 0; i < AndroidHighRules.Count; ++i )
		{
			if ( CheckAndroidRule( AndroidHighRules[ i ] ) )
			{
				ApplyDetailSetting( AndroidHigh );
				return;
			}
		}

		// Reached only when no rule in any list matched.
		switch ( AndroidDefault )
		{
			case eAndroidLevel.Low:
				ApplyDetailSetting( AndroidLow );
				break;
			case eAndroidLevel.Mid:
				ApplyDetailSetting( AndroidMid );
				break;
			case eAndroidLevel.High:
				ApplyDetailSetting( AndroidHigh );
				break;
		}
	}

	/// <summary>
	/// Reads the one SystemInfo value named by the rule into the bool, int or string slot, then
	/// compares the slot picked by RuleType against the rule's target.
	/// </summary>
	bool CheckAndroidRule( AndroidRule inRule )
	{
		bool value = false;
		bool boolRule = false;
		int intRule = -1;
		string stringRule = string.Empty;

		Debug.Log( "Checking AndroidRule: " + inRule.SystemSetting );

		switch ( inRule.SystemSetting )
		{
			case eSystemSetting.deviceModel:
				stringRule = SystemInfo.deviceModel;
				Debug.Log( "      deviceModel: " + stringRule );
				break;

			case eSystemSetting.graphicsDeviceName:
				stringRule = SystemInfo.graphicsDeviceName;
				Debug.Log( "      graphicsDeviceName: " + stringRule );
				break;

			case eSystemSetting.graphicsDeviceVendor:
				stringRule = SystemInfo.graphicsDeviceVendor;
				Debug.Log( "      graphicsDeviceVendor: " + stringRule );
				break;

			case eSystemSetting.graphicsDeviceVersion:
				stringRule = SystemInfo.graphicsDeviceVersion;
				Debug.Log( "      graphicsDeviceVersion: " + stringRule );
				break;

			case eSystemSetting.graphicsMemorySize:
				intRule = SystemInfo.graphicsMemorySize;
				Debug.Log( "      graphicsMemorySize: " + intRule );
				break;

			case eSystemSetting.graphicsPixelFillrate:
				intRule = SystemInfo.graphicsPixelFillrate;
				Debug.Log( "      graphicsPixelFillrate: " + intRule );
				break;

			case eSystemSetting.graphicsShaderLevel:
				intRule = SystemInfo.graphicsShaderLevel;
				Debug.Log( "      graphicsShaderLevel: " + intRule );
				break;

			case eSystemSetting.maxTextureSize:
				intRule = SystemInfo.maxTextureSize;
				Debug.Log( "      maxTextureSize: " + intRule );
				break;

			case eSystemSetting.processorCount:
				intRule = SystemInfo.processorCount;
				Debug.Log( "      processorCount: " + intRule );
				break;

			case eSystemSetting.processorType:
				stringRule = SystemInfo.processorType;
				Debug.Log( "      processorType: " + stringRule );
				break;

			case eSystemSetting.supportedRenderTargetCount:
				intRule = SystemInfo.supportedRenderTargetCount;
				Debug.Log( "      supportedRenderTargetCount: " + intRule );
				break;

			case eSystemSetting.supportsAccelerometer:
				boolRule = SystemInfo.supportsAccelerometer;
				Debug.Log( "      supportsAccelerometer: " + boolRule );
				break;

			case eSystemSetting.supportsComputeShaders:
				boolRule = SystemInfo.supportsComputeShaders;
				Debug.Log( "      supportsComputeShaders: " + boolRule );
				break;

			case eSystemSetting.supportsGyroscope:
				boolRule = SystemInfo.supportsGyroscope;
				Debug.Log( "      supportsGyroscope: " + boolRule );
				break;

			case eSystemSetting.supportsInstancing:
				boolRule = SystemInfo.supportsInstancing;
				Debug.Log( "      supportsInstancing: " + boolRule );
				break;

			case eSystemSetting.supportsRenderTextures:
				boolRule = SystemInfo.supportsRenderTextures;
				Debug.Log( "      supportsRenderTextures: " + boolRule );
				break;

			case eSystemSetting.supportsShadows:
				boolRule = SystemInfo.supportsShadows;
				Debug.Log( "      supportsShadows: " + boolRule );
				break;

			case eSystemSetting.supportsStencil:
				intRule = SystemInfo.supportsStencil;
				Debug.Log( "      supportsStencil: " + intRule );
				break;

			case eSystemSetting.supportsVertexPrograms:
				boolRule = SystemInfo.supportsVertexPrograms;
				Debug.Log( "      supportsVertexPrograms: " + boolRule );
				break;

			case eSystemSetting.systemMemorySize:
				intRule = SystemInfo.systemMemorySize;
				Debug.Log( "      systemMemorySize: " + intRule );
				break;
		}

		switch ( inRule.RuleType )
		{
			case eRuleType.boolRule:
				// Matches when the reading equals the wanted state, e.g. supportsGyroscope false
				// with BoolComparison False gives true.
				value = ( boolRule == ( inRule.BoolComparison == eBoolComparison.True ) );
				break;

			case eRuleType.intRule:
				// The int reading is compared with the float Limit, e.g. systemMemorySize 1024
				// with Smaller and Limit 1500 gives 1024 < 1500, a match.
				switch ( inRule.Comparison )
				{
					case eIntComparison.Equals:
						value = ( intRule == inRule.Limit );
						break;

					case eIntComparison.Greater:
						value = ( intRule > inRule.Limit );
						break;

					case eIntComparison.Smaller:
						value = ( intRule < inRule.Limit );
						break;
				}
				break;
			
			case eRuleType.stringRule:
				// Each comma-separated name is trimmed, lowercased and matched as a substring of
				// the lowercased reading. For example, Names "abc, xyz" against "XYZ-200" matches
				// on "xyz". An empty entry, as after a trailing comma, matches any reading.
				string[] inputNames = inRule.Names.Split( ',' );
				string lowercasesRule = stringRule.ToLower();
				for ( int i = 0; i < inputNames.Length; ++i )
				{
					string inputName = inputNames[ i ];
					inputName = inputName.Trim();
					inputName = inputName.ToLower();

					Debug.Log( "     -Comparing stringRule: " + lowercasesRule + " to inputName: " + inputName );
					if ( lowercasesRule.Contains( inputName ) )
					{
						value = true;
						break;
					}
				}
				break;
		}

		// False whenever no branch above set it.
		return value;
	}
}
