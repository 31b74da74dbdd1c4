/*
 * Spawns an effect prefab under a GUI root wherever a touch reaches the chosen phase. With a world
 * input script assigned, touches arrive only through the listener that is added in Start and
 * removed in OnDestroy. Without one, Update polls the raw touches instead, so the two paths never
 * both run.
 */
using UnityEngine;

/// <summary>
/// Loads a GUI effect prefab instance when touched or clicked.
/// </summary>
public class TouchGUIEffect : MonoBehaviour, IWorldTouchListener {

	private const float m_MouseMoveThreashold = 0.1f;
	private const float m_MouseMoveThreasholdSqr = m_MouseMoveThreashold * m_MouseMoveThreashold;

	public MobileInput			m_WorldInputScript;

	public GameObject			m_EffectRoot;
	public Object				m_EffectPrefab;
	public int					m_SpriteDepth;
	public TouchPhase			m_Trigger;

	/// <summary>
	/// A value of zero or less means the effect is never scheduled for destruction here.
	/// </summary>
	public float				m_EffectLifeTime = -1.0f;

	private Vector3 m_PrevMousPos = Vector3.zero;

	void Start()
	{
		if ( m_WorldInputScript != null )
		{
			m_WorldInputScript.AddWorldTouchListener( this );
		}
	}

	void OnDestroy()
	{
		if ( m_WorldInputScript != null )
		{
			m_WorldInputScript.RemoveWorldTouchListener( this );
		}
	}
	
	// Handles touch input
	public void OnWorldTouch( MobileInput.C_TouchExtended exTouch, Collider col )
	{
		if ( exTouch.phase == m_Trigger )
		{
			CreateEffect( exTouch.position );
		}
	}

	// Handles raw touch input
	void Update()
	{
		// Only need to test if no world input exists
		if ( m_WorldInputScript == null )
		{
			foreach ( Touch touch in Input.touches )
			{
				if (touch.phase == m_Trigger )
				{
					CreateEffect( touch.position );
				}
			}
		}
	}

	private void CreateEffect( Vector3 pos )
	{
		if ( m_EffectRoot == null || m_EffectPrefab == null )
			return;

		float sizeAdj = 1.0f;
		if ( m_EffectRoot != null )
		{
			sizeAdj = UIRoot.GetPixelSizeAdjustment( m_EffectRoot );
		}
		
		// Instantiate the effect
		GameObject touchEffect = Instantiate( m_EffectPrefab) as GameObject;
		touchEffect.transform.parent = m_EffectRoot.transform;
		// The touch position is scaled by the root's pixel adjustment, so (200, 100) with an
		// adjustment of 2 lands at (400, 200) locally.
		touchEffect.transform.localPosition = pos * sizeAdj;

		UISprite sprite = touchEffect.GetComponent<UISprite>();
		if ( sprite != null )
		{
			sprite.depth = m_SpriteDepth;
		}

		if ( m_EffectLifeTime > 0.0f )
		{
			Destroy( touchEffect, m_EffectLifeTime );
		}
	}
}
