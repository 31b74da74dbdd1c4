using UnityEngine;

#region CameraTarget Class
/// <remarks>
/// What CameraTarget is:
///		- Just an abstract object in the scene. Will not work like an actual camera unless a Controller knows how to set the CameraTarget's values onto an actual camera.<br/>
/// What CameraTarget can do:
///		- CameraTarget provides the linked list structure for swiping to camera positions.<br/>
///		- Provides the starting and ending positions, rotation, and FOV.<br/>
///		- Provides the starting and ending background color.<br/>
///		- CameraTarget can tell the dog to move to a set position in the environment.<br/>
/// </remarks>
public class CameraTarget : MonoBehaviour
{
	#region Camera Variables
	//Live camera values
	public Camera m_BasedOn;
	/// <summary>
	/// Holds no logic of its own; ConfigureFromCamera writes m_BasedOn directly.
	/// </summary>
	private Camera m_pre_BasedOn;
	
	//Camera variables set/overriden by BasedOn
	public CameraClearFlags m_ClearFlags;
	/// <summary>
	/// Each setting comes as a triple: the value, its last seen value and a changed flag.
	/// OnValidate compares the first two to learn which values were edited by hand, and
	/// ConfigureFromCamera then leaves those values alone.
	/// </summary>
	public CameraClearFlags m_pre_ClearFlags;
	public bool m_bHasChanged_ClearFlags = false;
	
	public Color m_BackgroundColour;
	public Color m_pre_BackgroundColour;
	public bool m_bHasChanged_BackgroundColour = false;
	
	public LayerMask m_CullingMask;
	public LayerMask m_pre_CullingMask;
	public bool m_bHasChanged_CullingMask = false;
	
	/// <remarks>25 - 56 works, best at 28</remarks>
	public float m_Fov;
	public float m_pre_Fov;
	public bool m_bHasChanged_Fov = false;
	
	/// <remarks>Default is 1000</remarks>
	public float m_FarClip;
	public float m_pre_FarClip;
	public float m_NearClip;
	public float m_pre_NearClip;
	public bool m_bHasChanged_NearFarClip = false;
	
	public Rect m_Rect;
	public Rect m_pre_Rect;
	public bool m_bHasChanged_Rect = false;
	
	public float m_Depth;
	public float m_pre_Depth;
	public bool m_bHasChanged_Depth = false;

	public RenderingPath m_RenderingPath;
	public RenderingPath m_pre_RenderingPath;
	public bool m_bHasChanged_RenderingPath = false;
	
	public RenderTexture m_TargetTexture;
	public RenderTexture m_pre_TargetTexture;
	public bool m_bHasChanged_TargetTexture = false;

	public bool m_HDR;
	public bool m_pre_HDR;
	public bool m_bHasChanged_HDR = false;
	
	
	#endregion
	
	#region Cooperation Variables (With Server Systems and Managers)
	/// <remarks>A pointer to a CameraTarget on the right of <c>this</c>. Can be <c>null</c> if there are no CameraTargets on the right of <c>this</c>.</remarks>
	public CameraTarget m_RightNeighbour;
	
	/// <remarks>A pointer to a CameraTarget on the left of <c>this</c>. Can be <c>null</c> if there are no CameraTargets on the left of <c>this</c>.</remarks>
	public CameraTarget m_LeftNeighbour;
	
	/// <remarks>A CameraTargetMarker that, when the CameraTarget is going to become the TargetCamera, tells the dog to move towards it.</remarks>
	public CameraTargetMarker m_PlayerMarker;
	
	/// <summary>
	/// -1 sets every bit, so all layers are touchable unless narrowed. ConfigureCamera copies this
	/// to the controller.
	/// </summary>
	public LayerMask m_TouchableLayers = -1;
	
	public float m_MaxXAngle;
	public float m_pre_MaxXAngle;
	public bool m_bHasChanged_MaxXAngle;
	
	public float m_MaxYAngle;
	public float m_pre_MaxYAngle;
	public bool m_bHasChanged_MaxYAngle;
	
	#endregion
	
	#region Static Members
	
	//static members to see if the current frame is the first time ConfigureCamera is called.
	static private CameraTarget m_sCachedSrcTarget = null;
	/// <summary>
	/// Together with the source, this marks which transition the two flags below belong to. A new
	/// src/dst pair resets the flags, so each one-time event fires once per transition.
	/// </summary>
	static private CameraTarget m_sCachedDstTarget = null;
	
	static private bool m_sbHasTipped = false;
	static private bool m_sbHasToldDogToMove = false;
	
	#endregion
	
	#region Unity Callbacks
	
	// Called after a value changed on the inspector
	private void OnValidate()
	{
		// A value that differs from its shadow copy must have been edited in the inspector. It is
		// flagged so a later refresh from m_BasedOn does not overwrite it.
		if( m_ClearFlags != m_pre_ClearFlags )
		{
			m_bHasChanged_ClearFlags = true;
			m_pre_ClearFlags = m_ClearFlags;
		}
		if( m_BackgroundColour != m_pre_BackgroundColour ) 
		{
			m_bHasChanged_BackgroundColour = true;
			m_pre_BackgroundColour = m_BackgroundColour;
		}
		if( m_CullingMask != m_pre_CullingMask ) 
		{ 
			m_bHasChanged_CullingMask = true;
			m_pre_CullingMask = m_CullingMask;
		}
		if ( m_Fov != m_pre_Fov )
		{
			m_bHasChanged_Fov = true;
			m_pre_Fov = m_Fov;
		}
		// Near and far share one flag, so editing either keeps both from being refreshed.
		if ( m_NearClip != m_pre_NearClip ||
			 m_FarClip != m_pre_FarClip )
		{
			m_bHasChanged_NearFarClip = true;
			m_pre_NearClip = m_NearClip;
			m_pre_FarClip = m_FarClip;
		}
		if( m_Rect != m_pre_Rect ) 
		{
			m_bHasChanged_Rect = true;
			m_pre_Rect = m_Rect;
		}
		if ( m_Depth != m_pre_Depth )
		{
			m_bHasChanged_Depth = true;
			m_pre_Depth = m_Depth;
		}
		if ( m_RenderingPath != m_pre_RenderingPath )
		{
			m_bHasChanged_RenderingPath = true;
			m_pre_RenderingPath = m_RenderingPath;
		}
		if ( m_TargetTexture != m_pre_TargetTexture )
		{
			m_bHasChanged_TargetTexture = true;
			m_pre_TargetTexture = m_TargetTexture;
		}
		if ( m_HDR != m_pre_HDR )
		{
			m_bHasChanged_HDR = true;
			m_pre_HDR = m_HDR;	
		}
		if ( m_MaxXAngle != m_pre_MaxXAngle )
		{
			m_bHasChanged_MaxXAngle = true;
			m_pre_MaxXAngle = m_MaxXAngle;
		}
		if ( m_MaxYAngle != m_pre_MaxYAngle )
		{
			m_bHasChanged_MaxYAngle = true;
			m_pre_MaxYAngle = m_MaxYAngle;	
		}
		
		// Runs without forcing, so only the unflagged values follow the based-on camera.
		ConfigureFromCamera( m_BasedOn, false );
	}
	
	private void OnDrawGizmos()
	{		
		// Refreshes unedited values every gizmo draw, so the frustum stays in step with m_BasedOn
		// while it changes in the editor.
		ConfigureFromCamera( m_BasedOn, false );
		
		Gizmos.DrawIcon(this.transform.position, "camera_target_icon.tif");
		if ( m_RightNeighbour )
		{
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
			Gizmos.DrawLine( this.transform.position, m_RightNeighbour.transform.position );
		}
		
		if ( m_LeftNeighbour )
		{
			Gizmos.color = new Color(0.75f, 1.0f, 0.0f, 0.5f);
			Gizmos.DrawLine( this.transform.position, m_LeftNeighbour.transform.position );
		}
		
	}
	
	private void OnDrawGizmosSelected()
	{
		PublicOnDrawGizmosSelected();
	}
	
	public void PublicOnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1.0f,1.0f,1.0f, 0.5f);

		// Switching to local space lets the frustum and marker line be drawn from the origin.
		// Because of this, the marker position must be converted into this transform's space
		// below.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawFrustum(Vector3.zero, m_Fov, m_FarClip, m_NearClip, CalculateAspect() );
		
		if ( m_PlayerMarker )
		{
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
			
			// Column 3 of the combined matrix is the marker's origin in this target's local space.
			Vector4 translation = (transform.worldToLocalMatrix * m_PlayerMarker.transform.localToWorldMatrix).GetColumn(3);
			
			Gizmos.DrawLine( Vector3.zero, new Vector3(translation.x, translation.y, translation.z) );
		}
	}
	#endregion
	
	#region CameraTarget Unique Methods
	
	/// <remarks>Forumla stolen from Camera.rect documentation</remarks>
	private float CalculateAspect()
	{
		// Aspect is the viewport's pixel width over its pixel height. For example, a 1920x1080
		// screen with a rect 0.5 wide and 1 high gives 960/1080, about 0.89. A zero-height rect
		// divides by zero.
		return (Screen.width * (m_Rect.xMax - m_Rect.xMin)) / (Screen.height * (m_Rect.yMax - m_Rect.yMin));
	}
	
	public void Reset()
	{
		// Forces every value back to the based-on camera and discards hand edits.
		ConfigureFromCamera( m_BasedOn );
	}
	
	public void ConfigureFromCamera( Camera camera, bool bOverrideChangedValues = true, Transform overrideTransform = null )
	{
		// A null camera leaves the target untouched, including m_BasedOn.
		if ( camera == null ){ return; }
		
		m_BasedOn = camera;
		
		if ( overrideTransform != null )
		{
			transform.position = overrideTransform.position;
			transform.rotation = overrideTransform.rotation;
		}
		
		// Clearing the flags first makes every value below copy from the camera.
		if ( bOverrideChangedValues )
		{
			m_bHasChanged_ClearFlags = false;
			m_bHasChanged_BackgroundColour = false;
			m_bHasChanged_CullingMask = false;
			m_bHasChanged_Fov = false;
			m_bHasChanged_NearFarClip = false;
			m_bHasChanged_Rect = false;
			m_bHasChanged_Depth = false;
			m_bHasChanged_RenderingPath = false;
			m_bHasChanged_TargetTexture = false;
			m_bHasChanged_HDR = false;
			m_bHasChanged_MaxXAngle = false;
			m_bHasChanged_MaxYAngle = false;
		}
		
		// The chained assignment also resets the shadow copy, so the next OnValidate does not
		// treat the new value as a hand edit.
		if ( m_bHasChanged_ClearFlags == false ){ m_ClearFlags = m_pre_ClearFlags = m_BasedOn.clearFlags; }
		if ( m_bHasChanged_BackgroundColour == false ) { m_BackgroundColour = m_pre_BackgroundColour = m_BasedOn.backgroundColor; }
		if ( m_bHasChanged_CullingMask == false ){ m_CullingMask = m_pre_CullingMask = m_BasedOn.cullingMask; }
		if ( m_bHasChanged_Fov == false ){ m_Fov = m_pre_Fov = m_BasedOn.fieldOfView; }
		if ( m_bHasChanged_NearFarClip == false )
		{
			m_FarClip = m_pre_FarClip = m_BasedOn.farClipPlane;
			m_NearClip = m_pre_NearClip = m_BasedOn.nearClipPlane;
		}
		if ( m_bHasChanged_Rect == false ){ m_Rect = m_pre_Rect = m_BasedOn.rect; }
		if ( m_bHasChanged_Depth == false ){ m_Depth = m_pre_Depth = m_BasedOn.depth; }
		if ( m_bHasChanged_RenderingPath == false ){ m_RenderingPath = m_pre_RenderingPath = m_BasedOn.renderingPath; }
		if ( m_bHasChanged_TargetTexture == false ){ m_TargetTexture = m_pre_TargetTexture = m_BasedOn.targetTexture; }
		if ( m_bHasChanged_HDR == false ){ m_HDR = m_pre_HDR = m_BasedOn.hdr; }
		
		// Drag limits are copied only when the source camera has a DragRotation. Otherwise they
		// keep their current values.
		DragRotation dragRotation = m_BasedOn.GetComponent<DragRotation>();
		if ( dragRotation != null )
		{
			if ( m_bHasChanged_MaxXAngle == false ){ m_MaxXAngle = m_pre_MaxXAngle = dragRotation.m_MaxXAngle; }
			if ( m_bHasChanged_MaxYAngle == false ){ m_MaxYAngle = m_pre_MaxYAngle = dragRotation.m_MaxYAngle; }
		}
	}
	
	/// <remarks>
	/// Make sure OnCameraLeaveTarget is called BEFORE calling ConfigureCamera!
	/// </remarks>
	public void ConfigureCamera( Camera camera, bool bSetBlendableVars = true, bool bInspector = false )
	{
		// Settings that cannot be blended are applied every time. Position, colour, FOV, clip,
		// rect, depth and drag limits are applied only when bSetBlendableVars is set, because
		// during a lerp LerpConfigureCamera drives those values.
		if ( camera == null ){ return; }
		
		camera.clearFlags = m_ClearFlags;
		
		camera.cullingMask = m_CullingMask;
		
		camera.renderingPath = m_RenderingPath;
		camera.targetTexture = m_TargetTexture;
		camera.hdr = m_HDR;
		
		CameraTargetController ctController = camera.GetComponent<CameraTargetController>();
		if ( ctController )
		{
			ctController.TouchableLayers = m_TouchableLayers;
		}
		
		if ( bSetBlendableVars == true )
		{
			// Reset camera shake offset to 0
			// People used usually copy-paste CameraShake.cs, trying to use one singletom component for it.
			// In this case, it brokes our transition.
			// Although they are using their own camera shake script, I think we need reset camera shake offset
			// for every ConfigureCamera function calls.
			TransformOffset.Reset(camera.gameObject);
					
			// Set camera Transform's result for blending in case CameraFX also moved the camera.
			camera.transform.position = this.transform.position;
			// The camera is placed exactly on the target only after the shake offset is cleared.
			// Otherwise any leftover offset would carry into the next blend.
			camera.transform.rotation = this.transform.rotation;
			
			camera.backgroundColor = m_BackgroundColour;
			
			camera.fieldOfView = m_Fov;
			
			camera.farClipPlane = m_FarClip;
			camera.nearClipPlane = m_NearClip;
			
			camera.rect = m_Rect;
			
			camera.depth = m_Depth;
			
			DragRotation dragRotation = camera.GetComponent<DragRotation>();
			if ( dragRotation != null )
			{
				dragRotation.m_MaxXAngle = m_MaxXAngle;
				dragRotation.m_MaxYAngle = m_MaxYAngle;
			}
		}
		
		// Inspector-driven calls skip the VO activator, so editing in the editor does not turn on
		// voice events.
		if ( bInspector == false )
		{
			VOEventActivator voEventActivator = this.gameObject.GetComponent<VOEventActivator>();
			if ( voEventActivator != null )
			{
				voEventActivator.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Counterpart to the activator enabling in ConfigureCamera. It has no effect on the camera
	/// itself.
	/// </summary>
	public void OnCameraLeaveTarget( Camera camera, bool bInspector = false )
	{
		if ( bInspector == false )
		{
			VOEventActivator voEventActivator = this.gameObject.GetComponent<VOEventActivator>();
			if ( voEventActivator != null )
			{
				voEventActivator.enabled = false;
			}
		}
	}
	
	public void TellDogToMove()
	{
		// Does nothing without a marker, a main client, or a DogAIController on that client.
		if ( m_PlayerMarker != null && ClientManager.HasMainClient )
		{
			DogAIController dog = ClientManager.MainClient.GetComponent<DogAIController>();
			if ( dog )
				dog.GoToTarget( m_PlayerMarker.gameObject );
		}
	}
	
	/// <summary>
	/// t is the eased 0..1 progress. The two thresholds fire one-time events once t passes them.
	/// With a tip point of 0.5, the non-blendable settings switch to dstTarget on the first frame
	/// past halfway.
	/// </summary>
	static public void LerpConfigureCamera( Camera camera, CameraTarget srcTarget, CameraTarget dstTarget, float t, float lerpVarTipPoint, float lerpVarTellDogToMove )
	{
		if ( m_sCachedSrcTarget != srcTarget || m_sCachedDstTarget != dstTarget )
		{
			m_sCachedSrcTarget = srcTarget;
			m_sCachedDstTarget = dstTarget;
			
			m_sbHasTipped = false;
			m_sbHasToldDogToMove = false;
		}
		
		// Uses strict greater-than, so a threshold of 1 or more never fires here. The controller's
		// completion path then tells the dog instead.
		if ( t > lerpVarTellDogToMove && m_sbHasToldDogToMove == false )
		{
			dstTarget.TellDogToMove();
			m_sbHasToldDogToMove = true;
		}
		if ( t > lerpVarTipPoint && m_sbHasTipped == false )
		{
			// Not camera blendable var. So call this event only one time 
			srcTarget.OnCameraLeaveTarget( camera, false );
			
			// transition does not change the value of Camera.enabled. So call this event only one time.
			dstTarget.ConfigureCamera( camera, false, false ); // bSetBlendableVars = false
			
			m_sbHasTipped = true;
		}
		
		// Reset camera shake offset to 0
		// People used usually copy-paste CameraShake.cs, trying to use one singletom component for it.
		// In this case, it brokes our transition.
		// Although they are using their own camera shake script, I think we need reset camera shake offset
		// for every ConfigureCamera function calls.
		TransformOffset.Reset(camera.gameObject);
				
		// Each property is written only when the two targets differ. When they are equal, the
		// camera keeps whatever ConfigureCamera last set.
		if ( srcTarget.transform.position != dstTarget.transform.position )
		{
			camera.transform.position = Vector3.Lerp(srcTarget.transform.position, dstTarget.transform.position, t);
		}
		if ( srcTarget.transform.rotation != dstTarget.transform.rotation )
		{
			camera.transform.rotation = Quaternion.Slerp(srcTarget.transform.rotation, dstTarget.transform.rotation, t);
		}
		
		if ( srcTarget.m_BackgroundColour.Equals( dstTarget.m_BackgroundColour ) == false )
		{
			camera.backgroundColor = Color.Lerp(srcTarget.m_BackgroundColour, dstTarget.m_BackgroundColour, t);
		}
		
		if ( srcTarget.m_Fov.Equals( dstTarget.m_Fov ) == false )
		{
			camera.fieldOfView = Mathf.Lerp(srcTarget.m_Fov, dstTarget.m_Fov, t);
		}
		
		if ( srcTarget.m_FarClip.Equals( dstTarget.m_FarClip ) == false )
		{
			camera.farClipPlane = Mathf.Lerp(srcTarget.m_FarClip, dstTarget.m_FarClip, t);
		}
		if ( srcTarget.m_NearClip.Equals( dstTarget.m_NearClip ) == false )
		{
			camera.nearClipPlane = Mathf.Lerp(srcTarget.m_NearClip, dstTarget.m_NearClip, t);
		}
		if ( srcTarget.m_Rect.Equals( dstTarget.m_Rect ) == false )
		{
			camera.rect = Rect.MinMaxRect(Mathf.Lerp(srcTarget.m_Rect.xMin, dstTarget.m_Rect.xMin, t),
									Mathf.Lerp(srcTarget.m_Rect.yMin, dstTarget.m_Rect.yMin, t),
									Mathf.Lerp(srcTarget.m_Rect.xMax, dstTarget.m_Rect.xMax, t),
									Mathf.Lerp(srcTarget.m_Rect.yMax, dstTarget.m_Rect.yMax, t) );
		}
		if ( srcTarget.m_Depth.Equals( dstTarget.m_Depth ) == false )
		{
			camera.depth = Mathf.Lerp(srcTarget.m_Depth, dstTarget.m_Depth, t);
		}
			
		DragRotation dragRotation = camera.GetComponent<DragRotation>();
		if ( dragRotation != null )
		{
			if ( srcTarget.m_MaxXAngle.Equals( dstTarget.m_MaxXAngle ) == false )
			{
				dragRotation.m_MaxXAngle = Mathf.Lerp( srcTarget.m_MaxXAngle, dstTarget.m_MaxXAngle, t );
			}
			if ( srcTarget.m_MaxYAngle.Equals( dstTarget.m_MaxYAngle ) == false )
			{
				dragRotation.m_MaxYAngle = Mathf.Lerp( srcTarget.m_MaxYAngle, dstTarget.m_MaxYAngle, t );
			}
		}
	}
	
	#endregion
}
#endregion
