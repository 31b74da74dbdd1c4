using UnityEngine;

/*
 * Generic class for mini game settings.
 */
public class MinigameSettings : MonoBehaviour 
{
	public bool 	m_CheatNoDeath	= false;
	public int 		m_LowScoreLimit	= 3;
	public float    m_Volume        = 1f;
	public float    m_Pitch         = 1f;
    
    // Use this for initialization
    private void Start()
    {
        // Holds data only, so Update is switched off.
        this.enabled = false;
    }

}
