/*
 * Base class for objects the player enters and leaves. UI clicks named UseButton or QuitButton
 * call the virtual UsableStart or UsableQuit, which queue a camera move, fade the music and switch
 * the GUI group. Subclasses override those two methods, call the base first and go on only when it
 * returns true. The camera controller is read from the main camera in Start, so no camera move is
 * queued before then.
 */
using UnityEngine;

public abstract class UsableObjectMain : MonoBehaviour
{
	public AudioClip m_Music;

	public CameraTarget m_UsableCameraTarget;

	public CameraTargetController.ETransitionType m_CameraTrasitionType;

	public CameraTarget m_ReturnCameraTarget;

	public CameraTargetController.ETransitionType m_CameraReturnTrasitionType;

	public string m_UsableGUI = "Shop";

	public string m_ReturnGUI = "Roaming";

	public float m_FadeTime = 0.2f;

	private CameraTargetController m_CameraController;

	protected UsableObjectInfo m_GameInfo;

	public UsableObjectInfo GameInfo
	{
		get
		{
			return this.m_GameInfo;
		}
		set
		{
			this.m_GameInfo = value;
		}
	}

	public virtual void OnClick()
	{
		GameObject hitObject = UICamera.lastHit.transform.gameObject;
		string hitName = hitObject.name;
		if (hitName != null)
		{
			if (hitName == "UseButton")
			{
				this.OnUseButtonClick();
				return;
			}
			if (hitName == "QuitButton")
			{
				this.OnUseQuitButtonClick();
				return;
			}
		}
	}

	public void OnUseButtonClick()
	{
		this.UsableStart();
	}

	public void OnUseQuitButtonClick()
	{
		this.UsableQuit();
	}

	public virtual void Start()
	{
		this.m_CameraController = Camera.main.GetComponent<CameraTargetController>();
	}

	protected virtual bool UsableStart()
	{
		// Returns false only when the controller refuses the target. With no target or no
		// controller, the music and GUI still switch.
		if (this.m_UsableCameraTarget != null && this.m_CameraController != null && !this.m_CameraController.QueueTarget(this.m_UsableCameraTarget, this.m_CameraTrasitionType, null))
		{
			return false;
		}
		VolumeController.FadeTo(this.m_Music, this.m_FadeTime);
		GUIController.SwitchToGroup(this.m_UsableGUI);
		return true;
	}

	protected virtual bool UsableQuit()
	{
		if (this.m_ReturnCameraTarget != null && this.m_CameraController != null && !this.m_CameraController.QueueTarget(this.m_ReturnCameraTarget, this.m_CameraReturnTrasitionType, null))
		{
			return false;
		}
		VolumeController.FadeToMain(this.m_FadeTime);
		GUIController.SwitchToGroup(this.m_ReturnGUI);
		return true;
	}
}
