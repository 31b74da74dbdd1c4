/*
 * Runs a per-frame alpha pre-pass for registered fur objects on the camera this component sits on.
 * In OnPreRender it copies the current camera into a hidden camera and sorts the fur objects by
 * depth. It then groups them into at most m_MaxLayers layers keyed by their index, plus one
 * background layer. Each layer is rendered into a temporary texture that its objects' outer
 * materials then sample, and OnPostRender releases those textures. Layers survive between frames
 * but are emptied, refilled and pruned on every pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class FurLayerManager : MonoBehaviour 
{
	public int m_MaxLayers = 4;
	public float m_AlphaTextureScale = 1.0f;
	public float m_BackLayerThreashold = 20.0f;
    public bool m_UseNegativeFurRendering = true;

	/// <summary>
	/// A layer is reused in a later frame when an object with the same Index appears again;
	/// RemoveUnusedLayers drops layers that received no objects this frame.
	/// </summary>
	private List<C_FurLayer> m_Layers = new List<C_FurLayer>();
	private List<FurShader> m_Objects = new List<FurShader>();
    private List<NegativeFurShader> m_NegativeObjects = new List<NegativeFurShader>();

	/// <summary>
	/// Catch-all layer for objects beyond m_BackLayerThreashold or objects that find no free layer
	/// slot; it is null when no such objects exist this frame.
	/// </summary>
	private C_FurLayer m_BackGroundLayer = null;
	private Camera m_FurCamera;
	private Shader m_AlphaShader;
	
	public void AddFurObject(FurShader obj)
	{
		if(obj != null)
		{
			m_Objects.Add(obj);
		}
	}
	
    public void AddNegativeFurObject(NegativeFurShader obj)
    {
        if (m_UseNegativeFurRendering && obj != null)
        {
            m_NegativeObjects.Add(obj);
        }
    }

	/// <summary>
	/// One pre-pass group: the fins and inner parts of its objects are drawn together into a single
	/// temporary alpha texture.
	/// </summary>
	class C_FurLayer
	{
		private const int m_MaxOuterMaterials = 4;

		private FurShader.C_FurObjectIndex m_Index = new FurShader.C_FurObjectIndex();

		public List<FurShader> m_Objects = new List<FurShader>();
		public RenderTexture m_AlphaTexture = null;
		private float m_AlphaTexScale;

		private static Shader m_OuterShader;

		public C_FurLayer(FurShader.C_FurObjectIndex index, float alphaTexScale)
		{
			m_Index = index;
			m_AlphaTexScale = alphaTexScale;

			if (m_LayersMaxIndex < m_Index.GetIndex())
			{
				m_LayersMaxIndex = m_Index.GetIndex();
			}
		}

		/// <summary>
		/// Static, so it is shared by every C_FurLayer of every manager; m_LayersMaxDepthIdx holds
		/// the largest sorted position seen this frame.
		/// </summary>
		private static int m_LayersMaxIndex = 0;
		private static int m_LayersMaxDepthIdx = 0;

		private int m_DepthIdx = 0;

		public float NumObjects
		{
			get{ return m_Objects.Count; }
		}

		public FurShader.C_FurObjectIndex Index
		{
			get{ return m_Index; }
		}

		public bool InUse
		{
			get{ return m_Objects.Count > 0; }
		}

		/// <summary>
		/// depthIdx is the object's position in the depth-sorted list, and the layer keeps the
		/// largest one, so a layer holding positions 0 and 2 ends with m_DepthIdx 2.
		/// </summary>
		public void AddObject(FurShader obj, int depthIdx)
		{
			if(obj != null)
			{
				m_Objects.Add(obj);

				// Back layer has depth index of -1; it takes that index and is left out of the maximum
				if(depthIdx < 0)
				{
					m_DepthIdx = depthIdx;
				}
				else
				{
					if(m_DepthIdx < depthIdx)
					{
						m_DepthIdx = depthIdx;
					}
				
					if(m_LayersMaxDepthIdx < m_DepthIdx)
					{
						m_LayersMaxDepthIdx = m_DepthIdx;
					}
				}
			}
		}

		public void Reset()
		{
			// Zeroing the shared maximum here works because ResetLayers resets every layer before
			// any AddObject runs in the same frame.
			m_LayersMaxDepthIdx = m_DepthIdx = 0;

			m_Objects.Clear();
		}
		
		public void Render(Camera camera, Shader alphaShader, List<NegativeFurShader> negativeObjects)
		{
			// Moves each member's fins and inner parts onto FurPrePass; because the fur camera
			// culls everything else, only this group is drawn.
			for(int i = 0; i < m_Objects.Count; ++i)
			{
				m_Objects[i].PrePassPreRender();
			}

            // Destroyed negative objects compare equal to null and are removed in place; the --i
            // keeps the next element from being skipped.
            for (int i = 0; i < negativeObjects.Count; ++i)
            {
                if (negativeObjects[i] == null)
                {
                    negativeObjects.RemoveAt(i);
                    --i;
                }
                else
                {
                    negativeObjects[i].PrePassPreRender();
                }
            }

			// A new temporary texture per layer per frame, scaled from the screen size: with scale
			// 0.5 on a 1920x1080 screen it is 960x540 with a 16-bit depth buffer.
			m_AlphaTexture = RenderTexture.GetTemporary((int)(Screen.width * m_AlphaTexScale), (int)(Screen.height * m_AlphaTexScale), 16);
			// Shadows are turned off only for this render, and the saved distance is put back so
			// the main camera still draws them.
			float shadowDistance = QualitySettings.shadowDistance;
			QualitySettings.shadowDistance = 0.0f;
			camera.targetTexture = m_AlphaTexture;
			camera.Render();
			QualitySettings.shadowDistance = shadowDistance;

			for(int i = 0; i < m_Objects.Count; ++i)
			{
				// The shared maximum is complete by now because all allocation ends before any
				// Render call. For example, with a maximum of 2 this layer at 2 gets offset 0
				// (queue 3000), a layer at 1 gets 3001, and the background at -1 gets 3 (queue
				// 3003).
				m_Objects[i].PrePassPostRender(m_AlphaTexture, m_LayersMaxDepthIdx - m_DepthIdx);
			}
		
			for (int i = 0; i < negativeObjects.Count; ++i)
            {
                negativeObjects[i].PrePassPostRender();
            }
            
		}

		/// <summary>
		/// Runs after the main camera has drawn, so the outer materials can sample the texture for
		/// the whole frame before it goes back to the pool.
		/// </summary>
		public void PostRender()
		{
			if(m_AlphaTexture)
			{
				RenderTexture.ReleaseTemporary(m_AlphaTexture);
				m_AlphaTexture = null;
			}
		}
	}

	/// <summary>
	/// Sort comparer: nearly equal depths count as equal, and otherwise nearer objects sort first.
	/// </summary>
	static int CompareFurObjects(FurShader c1, FurShader c2)
	{
		if(Mathf.Approximately(c1.Depth, c2.Depth))
		{
			return 0;
		}
		else
		{
			return (c1.Depth < c2.Depth) ? -1 : 1;
		}
	}

	/// <summary>
	/// Refreshes depths for the camera now rendering and purges destroyed objects, then sorts the
	/// objects and buckets each one by its Index.
	/// </summary>
	void AllocateObjectsToLayers()
	{
		for(int i = 0; i < m_Objects.Count; ++i)
		{
			if(m_Objects[i] != null)
			{
				m_Objects[i].CalculateDepthForCamera(Camera.current);
			}
			else
			{
				m_Objects.RemoveAt(i);
				--i;
			}
		}
		
		m_Objects.Sort(CompareFurObjects);

		for(int i = 0; i < m_Objects.Count; ++i)
		{
			// Distant objects, and every object when only one layer is allowed, go straight to the
			// background layer.
			bool bFarAway = (m_Objects[i].Depth > m_BackLayerThreashold) || (m_MaxLayers == 1);
			if(!bFarAway)
			{
				bool bAdded = false;
				for(int j = 0; j < m_Layers.Count; ++j)
				{
					// This uses the overloaded == on C_FurObjectIndex, so layers match on parent
					// ID and layer index rather than on reference.
					if(m_Layers[j].Index == m_Objects[i].Index)
					{
						m_Layers[j].AddObject(m_Objects[i], i);
						bAdded = true;
						break;
					}
				}
				
				if(!bAdded)
				{
					if(m_Layers.Count < m_MaxLayers)
					{
						C_FurLayer layer = new C_FurLayer(m_Objects[i].Index, m_AlphaTextureScale);
						m_Layers.Add(layer);
						layer.AddObject(m_Objects[i], i);
					}
					else
					{
						// Every layer slot is already held by another index, so this object falls
						// back to the background layer.
						bFarAway = true;
					}
				}
			}

			if(bFarAway)
			{
				if(m_BackGroundLayer == null)
				{
					m_BackGroundLayer = new C_FurLayer(new FurShader.C_FurObjectIndex(-1, -1), m_AlphaTextureScale);
				}
				m_BackGroundLayer.AddObject(m_Objects[i], -1);
			}
		}
	}

	void ResetLayers()
	{
		for(int i = 0; i < m_Layers.Count; ++i)
		{
			m_Layers[i].Reset();
		}

		if(m_BackGroundLayer != null)
		{
			m_BackGroundLayer.Reset();
		}
	}


	void RemoveUnusedLayers()
	{
		int i = 0;
		// i does not advance after a removal, so runs of consecutive empty layers are all removed.
		while(i < m_Layers.Count)
		{
			if(!m_Layers[i].InUse)
			{
				m_Layers.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}

		if(m_BackGroundLayer != null && !m_BackGroundLayer.InUse)
		{
			m_BackGroundLayer = null;
		}
	}

	void RenderLayers()
	{
		for(int i = 0; i < m_Layers.Count; ++i)
		{
			m_Layers[i].Render(m_FurCamera, m_AlphaShader, m_NegativeObjects);
		}

		if(m_BackGroundLayer != null)
		{
			m_BackGroundLayer.Render(m_FurCamera, m_AlphaShader, m_NegativeObjects);
		}
	}

	void Start()
	{
		m_AlphaShader = Resources.Load("AdditiveAlpha", typeof(Shader)) as Shader;

		// create the alpha camera
		m_FurCamera = new GameObject().AddComponent<Camera>();
		// The fur camera is hidden, not saved with the scene and disabled, so it draws only
		// through explicit camera.Render calls.
		m_FurCamera.name = "FurCamera";
		m_FurCamera.gameObject.hideFlags = HideFlags.HideAndDontSave;
		m_FurCamera.enabled = false;
	}
	
	void OnDestroy()
	{
		DestroyImmediate(m_FurCamera.gameObject);

		foreach(C_FurLayer layer in m_Layers)
		{
			layer.Reset();
		}
	}

	void OnPreRender()
	{
		// Always copy from the current camera. This is cheap.
		m_FurCamera.CopyFrom(Camera.current);
		m_FurCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		// The clear colour is transparent black and only FurPrePass is drawn, so the texture holds
		// only the parts moved onto that layer.
		m_FurCamera.cullingMask = 1 << LayerMask.NameToLayer("FurPrePass");
		
		// The order matters: layers must be emptied before reallocation and pruned afterwards, and
		// they are rendered last so the depth offsets use the complete shared maximum.
		ResetLayers();
		AllocateObjectsToLayers();
		RemoveUnusedLayers();

		RenderLayers();
	}
	
	void OnPostRender()
	{
		for(int i = 0; i < m_Layers.Count; ++i)
		{
			m_Layers[i].PostRender();
		}
		
		if(m_BackGroundLayer != null)
		{
			m_BackGroundLayer.PostRender();
		}
	}
}
