/*
 * Named float parameter with an editable range that defaults to -1 to 1; SetValue and GetValue
 * read and write m_ParamFloat directly and do not clamp it to that range.
 */
using UnityEngine;

[System.Serializable]
public class AnimParam
{
	public enum eAnimParamType
	{
		Float,
	}

	public string m_ParamName;
	
	public eAnimParamType m_ParamType;
	
	public float m_ParamFloat;
	[HideInInspector] public float m_FloatRange;
	
	public float m_ParamFloatMin = -1f;
	public float m_ParamFloatMax = 1f;
	
	[HideInInspector] public float m_SplitSize;
	
	public void SetValue(float inValue)
	{
		m_ParamFloat = inValue;
	}
	
	public float GetValue()
	{
		return m_ParamFloat;
	}
}
