/*
 * Places a dog in a minigame. It either borrows the main client's dog object or spawns a copy of
 * m_DogPrefab, parents it under this object, pauses its AI and teleports it here. The Play methods
 * cross-fade clips and return their lengths so callers can time the next step. DestroyDog undoes
 * InitDog: it sends the dog back to a saved marker and turns its AI back on. InitDog must run
 * first, since later calls use the animation and marker it stores.
 */
using UnityEngine;

public class MinigameDog : MonoBehaviour
{
	public GameObject m_DogPrefab = null;
	public AnimationClip m_IdleAnim = null;

	public AnimationClip m_GameStartAnim = null;
	public AnimationClip m_GameOverAnim = null;
	public AnimationClip m_IntroAnim = null;

	protected GameObject m_DogInstance = null;
	protected Animation m_DogAnimation = null;

	protected CameraTargetMarker m_ReturnCameraTargetMarker;

	public bool m_UseClientDog = true;

	public float m_AnimBlendTime = 0.2f;

	void Start()
	{
		// Updates stay off until InitDog succeeds.
		this.enabled = false;
	}

	void Update()
	{
	}

	public virtual void InitDog(MiniGameMain inMiniGame)
	{
		if (m_UseClientDog == true)
		{
			m_DogPrefab = ClientManager.MainClient.gameObject;
		}
		if (m_DogPrefab == null)
		{
			Debug.LogWarning("m_DogPrefab must be set in MinigameDog!");
			return;
		}

		// With m_UseClientDog set, the client's own object is reparented rather than copied.
		m_DogInstance = m_UseClientDog ? m_DogPrefab : (GameObject)Instantiate(m_DogPrefab);
		m_DogInstance.transform.parent = transform;
		// disable dog ai
		DogAIController DogAI = m_DogInstance.GetComponentInChildren( typeof(DogAIController) ) as DogAIController;
		if (DogAI)
		{
			DogAI.Enable(false);
			DogAI.Teleport(transform.position, transform.rotation, true);
		}
		
		// save return
		m_ReturnCameraTargetMarker = inMiniGame.m_ReturnCameraTarget.m_PlayerMarker;
		
		// get anims
		m_DogAnimation = m_DogInstance.GetComponentInChildren( typeof(Animation) ) as Animation;
		// Stops whatever the dog was playing before the minigame clips cross-fade in.
		m_DogAnimation.Stop();

		// enable updates
		this.enabled = true;
	}

	public void SetPosition(Vector3 inPosition)
	{
		transform.localPosition = inPosition;
	}

	public virtual void MoveTowards(Vector3 inTargetPosition)
	{
	}

	public virtual bool IsInDefaultState()
	{
		return false;
	}

	public virtual void DestroyDog()
	{
		this.enabled = false;

		if (m_DogInstance != null)
		{
			m_DogAnimation.Stop();
			m_DogInstance.transform.parent = null;
			// reset dog ai
			DogAIController DogAI = m_DogInstance.GetComponentInChildren( typeof(DogAIController) ) as DogAIController;
			if (DogAI)
			{
				// The marker was saved from the minigame's return camera target in InitDog.
				Vector3 TargetPosition = m_ReturnCameraTargetMarker.transform.position;
				Quaternion TargetRotation = m_ReturnCameraTargetMarker.transform.rotation;

				DogAI.Teleport(TargetPosition, TargetRotation, true);
				DogAI.Enable(true);
			}
			// Only a spawned copy is destroyed; the client's dog is handed back with its AI on.
			if (!m_UseClientDog)
			{
				Destroy(m_DogInstance);
			}
			m_DogInstance = null;
			
		}
	}

	public virtual void CleanUp() {}

	public virtual void ResumeDefaultState() {}

	public virtual float PlayStartGameAnimation()
	{
		float AnimLength = 0.0f;
		// Returns 0 when no clip is set, so callers waiting on the length carry on at once.
		if (m_GameStartAnim)
		{
			m_DogAnimation.CrossFade(m_GameStartAnim.name, m_AnimBlendTime);
			AnimLength = m_GameStartAnim.length;
		}
		
		return AnimLength;
	}

	public virtual float PlayGameOverAnimation()
	{
		float AnimLength = 0.0f;
		if (m_GameOverAnim)
		{
			m_DogAnimation.CrossFade(m_GameOverAnim.name, m_AnimBlendTime);
			AnimLength = m_GameOverAnim.length;
		}
		
		return AnimLength;
	}

	public virtual float PlayIntroAnimation()
	{
		if (m_IntroAnim != null)
		{
			if (m_DogAnimation == null)
			{
				// If InitDog has not stored an animation yet, the intro uses the main client's dog
				// instead.
				m_DogAnimation = ClientManager.MainClient.GetComponentInChildren(typeof(Animation)) as Animation;
			}
			
			m_DogAnimation.CrossFade(m_IntroAnim.name, m_AnimBlendTime);
			return m_IntroAnim.length;
		}
		else
		{
			return 0f;
		}
	}

}
