/*
 * Drives a minigame dog's animation from the balance game's lean value through a small state
 * machine. PlayStartGameAnimation and PlayRoundWonAnimation set the Starting state and return
 * their clip's length. Update waits in that state until those clips stop. It then enables the idle
 * and lean clips, starts the face and tail clips on their own layers, blends into the current lean
 * over one second and moves to Leaning. In Leaning it sets the weights directly each frame.
 * PlayGameOverAnimation stops the tail, picks a fall clip by the sign of the lean and sets
 * GameOver, so Update stops changing weights.
 */
using UnityEngine;

public class BalanceDog : MinigameDog
{
	public enum eDogState
	{
		Default,
		Starting,
		Leaning,
		GameOver
	};
	
	
	public AnimationClip m_LeanLeftAnim;
	public AnimationClip m_LeanRightAnim;
	public AnimationClip m_FallLeftAnim;
	public AnimationClip m_FallRightAnim;
	public AnimationClip m_RoundWonAnim;
	public AnimationClip m_FaceAnim;			// animation to play on face (stuff like head shake, blinking, etc)
	public AnimationClip m_TailIdleAnim;		// animation to play on tail (like tail wag when happy)
	
	/// <summary>
	/// Update does nothing in Default or GameOver, so one of the Play methods must set Starting
	/// before any leaning happens.
	/// </summary>
	private eDogState m_DogState = eDogState.Default;
	
	/// <summary>
	/// Null if the minigame passed to InitDog is not a BalanceMain.
	/// </summary>
	private BalanceMain m_BalanceGame;
	
	
	public override void InitDog(MiniGameMain inMiniGame)
	{
		base.InitDog(inMiniGame);
		
		m_BalanceGame = inMiniGame as BalanceMain;
	}


	private void Update()
	{
		// Frames are skipped until the base class has created the dog instance.
		if (m_DogInstance == null)
		{
			return;
		}
		
		if (m_DogState == eDogState.Starting)
		{
			// Idle and lean clips are enabled only once the start clip (if any) and the round-won clip
			// (if any) have stopped.
			if ((m_GameStartAnim == null || m_DogAnimation[m_GameStartAnim.name].enabled == false)
				&& (m_RoundWonAnim == null || m_DogAnimation[m_RoundWonAnim.name].enabled == false))
			{
				m_DogAnimation[m_IdleAnim.name].enabled = true;
				m_DogAnimation[m_LeanLeftAnim.name].enabled = true;
				m_DogAnimation[m_LeanRightAnim.name].enabled = true;
				
				if (m_FaceAnim != null)
				{
					// Face and tail go on their own layers so that Play and CrossFade, which stop
					// other clips on the same layer, leave the idle and lean clips running.
					m_DogAnimation[m_FaceAnim.name].layer = 3;
					m_DogAnimation.Play(m_FaceAnim.name);
				}
				if (m_TailIdleAnim != null)
				{
					m_DogAnimation[m_TailIdleAnim.name].layer = 2;
					
					// The mixing transform limits the tail clip to this bone and, by default, its
					// children, so the rest of the body keeps the lean pose.
					Transform mixTrans = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, "CAT_Tail1");
					m_DogAnimation[m_TailIdleAnim.name].AddMixingTransform(mixTrans);
					
					m_DogAnimation.CrossFade(m_TailIdleAnim.name, m_AnimBlendTime);
				}
				
				// A positive blend time fades the weights in over one second from the start pose;
				// later frames pass -1 and set the weights instantly.
				UpdateLeanAnimations(m_BalanceGame.GetLeanValue(), 1.0f);
				
				m_DogState = eDogState.Leaning;
			}
		}
		
		if (m_DogState == eDogState.Leaning)
		{
			UpdateLeanAnimations(m_BalanceGame.GetLeanValue(), -1.0f);
		}
	}
	
	
	/// <summary>
	/// The sign of leanValue picks the side and its magnitude sets that clip's weight, with idle
	/// getting the rest; for example -0.3 gives idle 0.7, left 0.3 and right 0 and disabled. A lean
	/// of exactly zero only sets idle to 1 and leaves both lean clips as they were.
	/// </summary>
	void UpdateLeanAnimations(float leanValue, float inBlendTime = -1.0f)
	{
		float leanValueAbs = Mathf.Abs(leanValue);
		
		if (inBlendTime > 0.0f)
		{
			m_DogAnimation.Blend(m_IdleAnim.name, 1.0f - leanValueAbs, inBlendTime);
		}
		else
		{
			m_DogAnimation[m_IdleAnim.name].weight = 1.0f - leanValueAbs;
		}
		
		if (leanValue < 0.0f)
		{
			m_DogAnimation[m_LeanRightAnim.name].enabled = false;
			m_DogAnimation[m_LeanLeftAnim.name].enabled = true;
			
			if (inBlendTime > 0.0f)
			{
				m_DogAnimation.Blend(m_LeanLeftAnim.name, leanValueAbs, inBlendTime);
				m_DogAnimation.Blend(m_LeanRightAnim.name, 0.0f, inBlendTime);
			}
			else
			{
				m_DogAnimation[m_LeanLeftAnim.name].weight = leanValueAbs;
				m_DogAnimation[m_LeanRightAnim.name].weight = 0.0f;
			}
		}
		else if (leanValue > 0.0f)
		{
			m_DogAnimation[m_LeanLeftAnim.name].enabled = false;
			m_DogAnimation[m_LeanRightAnim.name].enabled = true;
			
			if (inBlendTime > 0.0f)
			{
				m_DogAnimation.Blend(m_LeanRightAnim.name, leanValueAbs, inBlendTime);
				m_DogAnimation.Blend(m_LeanLeftAnim.name, 0.0f, inBlendTime);
			}
			else
			{
				m_DogAnimation[m_LeanRightAnim.name].weight = leanValueAbs;
				m_DogAnimation[m_LeanLeftAnim.name].weight = 0.0f;
			}
		}
	}
	
	
	public override float PlayStartGameAnimation()
	{
		m_DogState = eDogState.Starting;
		
		// Uses the UnityEngine.Object bool conversion, so an unassigned clip returns 0 and plays
		// nothing.
		if (m_GameStartAnim)
		{
			m_DogAnimation.Play(m_GameStartAnim.name);
			return m_GameStartAnim.length;
		}
		
		return 0.0f;
	}
	
	
	public override float PlayGameOverAnimation()
	{
		m_DogState = eDogState.GameOver;
		
		if (m_TailIdleAnim != null)
		{
			m_DogAnimation.Stop(m_TailIdleAnim.name);
		}
		
		// A lean of exactly zero, or a missing fall clip for that side, plays no fall and returns
		// 0.
		if (m_BalanceGame.GetLeanValue() < 0.0f && m_FallLeftAnim != null)
		{
			m_DogAnimation.CrossFade(m_FallLeftAnim.name, 0.1f);
			return m_FallLeftAnim.length;
		}
		else if (m_BalanceGame.GetLeanValue() > 0.0f && m_FallRightAnim != null)
		{
			m_DogAnimation.CrossFade(m_FallRightAnim.name, 0.1f);
			return m_FallRightAnim.length;
		}
		
		return 0.0f;
	}
	
	
	public float PlayRoundWonAnimation()
	{
		// In this state Update waits for this clip to end before leaning resumes.
		m_DogState = eDogState.Starting;
		
		if (m_RoundWonAnim)
		{
			m_DogAnimation.Play(m_RoundWonAnim.name);
			return m_RoundWonAnim.length;
		}
		
		return 0.0f;
	}
}
