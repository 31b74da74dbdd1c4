/*
 * Marks a fur model whose children hold an outer shell, fins and an inner part, and feeds it to
 * the FurLayerManager on each camera. At Start it finds the parts by name, fixes their shaders,
 * puts the fins and inner part on NoRender and registers itself with the managers. Each frame a
 * manager asks it for a camera depth, then calls PrePassPreRender and PrePassPostRender around its
 * alpha pass. PrePassPostRender returns the parts to NoRender and gives the outer materials the
 * pass texture and a render queue. A CullingNotifier on the outer part makes the pass skip this
 * object while it is culled.
 */
using UnityEngine;

public class FurShader : MonoBehaviour {

	/// <summary>
	/// Layer key: objects sharing a parent instance ID and m_FurLayerIndex share one manager layer.
	/// ToString gives values such as "123:0".
	/// </summary>
	public class C_FurObjectIndex
	{
		private int m_ParentID;
		private int m_Index;
		
		public C_FurObjectIndex(int parentID = -1, int index = -1)
		{
			m_ParentID = parentID;
			m_Index = index;
		}
		
		public int GetIndex()
		{
			return m_Index;
		}
		
		public int ParentID()
		{
			return m_ParentID;
		}
		
		public override bool Equals (object obj)
		{
			//Check for null and compare run-time types.
			if (obj == null)
			{
				return false;
			}
			else
			{
				C_FurObjectIndex index = obj as C_FurObjectIndex;
				// Casting to object compares references, so this null check does not call the
				// overloaded == operator.
				if((object)index == null)
				{
					return false;
				}
				
				return this == index;
			}
		}
		
		public override string ToString()
		{
			return m_ParentID.ToString() + ":" + m_Index.ToString();
		}
		
		public override int GetHashCode ()
		{
			// XOR of both parts, so equal pairs always give the same hash, as Equals requires.
			return m_ParentID ^ m_Index;
		}
		
		public static bool operator == (C_FurObjectIndex c1, C_FurObjectIndex c2)
		{
			return ((c1.m_ParentID == c2.m_ParentID) && (c1.m_Index == c2.m_Index));
		}
		
		public static bool operator != (C_FurObjectIndex c1, C_FurObjectIndex c2)
		{
			return ((c1.m_ParentID != c2.m_ParentID) || (c1.m_Index != c2.m_Index));
		}
	};

	public int m_FurLayerIndex = 0;
	public Transform m_BoneForDepthSorting;

	private C_FurObjectIndex m_Index;
	private float m_Depth;
	private bool m_bCoreIsCulled = false;
	
	public C_FurObjectIndex Index
	{
		get{ return m_Index; }
	}

	public float Depth
	{
		get{ return m_Depth; }
	}

	void Awake()
	{
		if(m_BoneForDepthSorting == null)
		{
			Debug.Log(gameObject.name + ": m_BoneForDepthSorting wasn't set; using old sorting way (bounds)");
		}
	}
	
	/// <summary>
	/// Stores the result in m_Depth, which FurLayerManager sorts on and compares with its
	/// back-layer threshold.
	/// </summary>
	public void CalculateDepthForCamera(Camera camera)
	{
		// If no camera is passed as parameter, used default camera (main)
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		if (m_BoneForDepthSorting != null)
		{
			// Better depth sorting method (that makes sorting per bone instead
			// per bound): we manually calculate depth for the bone that was
			// assigned for depth sorting.
			m_Depth = Vector3.Distance (m_BoneForDepthSorting.position, camera.transform.position);
		}
		else
		{
			// Without a bone, depth is the distance along the ray from the camera toward the outer
			// bounds' centre to where the ray enters the bounds; if the ray misses, m_Depth keeps
			// its previous value.
			float hitToCamera = float.PositiveInfinity;
			Ray ray = new Ray(camera.transform.position, m_OuterObject.renderer.bounds.center - camera.transform.position);
			if(m_OuterObject.renderer.bounds.IntersectRay(ray,out hitToCamera))
			{
				m_Depth = hitToCamera;
			}
		}
	}

	private GameObject m_OuterObject;
	private GameObject m_FinsObject;
	private GameObject m_InnerObject;

	public GameObject OuterObject
	{
		get{ return m_OuterObject; }
	}
	
	public GameObject FinsObject
	{
		get{ return m_FinsObject; }
	}
	
	public GameObject InnerObject
	{
		get{ return m_InnerObject; }
	}

	public void SetOuterMaterial(Material coreMat)
	{
		m_OuterObject.renderer.sharedMaterial = coreMat;
	}

	public void PrePassPreRender()
	{
		// The parts join the pre-pass only while the outer part is visible, as reported through
		// CullingNotifier.
		if (!m_bCoreIsCulled)
		{
			m_FinsObject.layer = LayerMask.NameToLayer("FurPrePass");
			m_InnerObject.layer = LayerMask.NameToLayer("FurPrePass");
		}
	}

	public void PrePassPostRender(Texture alphaTexture, int depthIdx)
	{
		m_FinsObject.layer = LayerMask.NameToLayer("NoRender");
		m_InnerObject.layer = LayerMask.NameToLayer("NoRender");

		// Every outer material gets the queue offset and the texture, so depthIdx 3 gives queue
		// 3003.
		foreach(Material mat in m_OuterObject.renderer.materials)
		{
			mat.renderQueue = 3000 + depthIdx;
			mat.SetTexture("_AlphaTex", alphaTexture);
		}
	}

	public void OnCoreBecameVisible()
	{
		m_bCoreIsCulled = false;
	}

	public void OnCoreBecameInvisible()
	{
		m_bCoreIsCulled = true;
	}

	void Start()
	{
		// Siblings under one parent that have the same m_FurLayerIndex get equal indices and
		// therefore share a layer.
		m_Index = new C_FurObjectIndex(transform.parent.GetInstanceID(), m_FurLayerIndex);

		// find the objects we need to render
		m_FinsObject = FindPart("_fins");
		// FindPart matches by substring, ignoring case, and returns the first match; _core is used
		// when no child contains _outer.
		m_OuterObject = FindPart("_outer");
		if(m_OuterObject == null)
		{
			m_OuterObject = FindPart("_core");
		}

		// All of the fur component may or may not be culled, depending on what dude is seeing..
		CullingNotifier cullingNotifier = null;
		if(m_OuterObject != null)
		{
			// An existing notifier is reused, so several fur components on one model do not add
			// duplicate notifiers.
			cullingNotifier = m_OuterObject.GetComponent<CullingNotifier>();
			if(cullingNotifier == null)
			{
				cullingNotifier = m_OuterObject.AddComponent<CullingNotifier>();
			}
			cullingNotifier.OnBecameVisibleCallbacks.Add(OnCoreBecameVisible);
			cullingNotifier.OnBecameInvisibleCallbacks.Add(OnCoreBecameInvisible);
		}

		m_InnerObject = FindPart("_inner");
		if(m_InnerObject == null)
		{
			m_InnerObject = FindPart("_slim");
		}

		// On failure Start returns before registering, so no manager ever renders this object.
		if(m_OuterObject == null || m_FinsObject == null || m_InnerObject == null)
		{
			Debug.LogError("Fur Shader component failed to initialise. " +
				(m_OuterObject == null ? " Outer Object " : string.Empty) + "/" +
				(m_FinsObject == null ? " Fins Object " : string.Empty) + "/" +
				(m_InnerObject == null ? " Inner Object " : string.Empty) + 
				" not found. Check the naming is correct. Object is " + LucidStaticUtils.GetGameObjectPath(gameObject));
			return;
		}
		
		// Make sure the shaders are assigned correctly
		if(!m_OuterObject.renderer.material.shader.name.StartsWith("Fur/ScreenTexAlphaBlit"))
		{
			Shader shader = Shader.Find("Fur/ScreenTexAlphaBlit");
			if(shader != null)
			{
				m_OuterObject.renderer.material.shader = shader;
			}
		}

		m_FinsObject.layer = LayerMask.NameToLayer("NoRender");
		m_InnerObject.layer = LayerMask.NameToLayer("NoRender");

		if(!m_InnerObject.renderer.sharedMaterial.shader.name.StartsWith("Basic/ConstColourAddAlpha"))
		{
			Material mat = Resources.Load("ConstColourAddAlpha", typeof(Material)) as Material;
			if(mat == null)
			{
				Debug.LogError("Fur Shader component failed to initialise. ConstColourAddAlpha material not found.");
				return;
			}
			
			m_InnerObject.renderer.sharedMaterial = mat;
		}
		if(!m_FinsObject.renderer.sharedMaterial.shader.name.StartsWith("Basic/TexturedAddAlpha"))
		{
			Shader shader = Shader.Find("Basic/TexturedAddAlpha");
			if(shader != null)
			{
				m_FinsObject.renderer.material.shader = shader;
			}
		}

		// Registers with every camera that holds a FurLayerManager, not only the first one found.
		bool bHasCameraCounterPart = false;

		foreach(Camera camera in Camera.allCameras)
		{
			FurLayerManager manager = camera.GetComponent<FurLayerManager>();
			if(manager != null)
			{
				bHasCameraCounterPart = true;
				manager.AddFurObject(this);
			}
		}

		if(!bHasCameraCounterPart)
		{
			Debug.LogError("Fur Shader component in the scene, without the camera counter-part (FurLayermanager) component on any of the scene cameras.");
		}
	}

	/// <summary>
	/// With the defaults a child named "Body_OUTER_lod" matches "_outer"; bWholeName asks for an
	/// exact name instead.
	/// </summary>
	GameObject FindPart(string name, bool bCaseSensitive = false, bool bWholeName = false)
	{
		if(!bCaseSensitive)
		{
			name = name.ToLower();
		}

		for(int i = 0; i < transform.childCount; ++i)
		{
			string childName = transform.GetChild(i).name;
			if(!bCaseSensitive)
			{
				childName = childName.ToLower();
			}

			if((bWholeName && (childName == name)) || (!bWholeName && (childName.Contains(name))))
			{
				return transform.GetChild(i).gameObject;
			}
		}
		
		return null;
	}

}
