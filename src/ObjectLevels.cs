using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Also runs in the editor, so changing Level in the inspector switches the visible variant.
/// </summary>
[ExecuteInEditMode]
public class ObjectLevels : MonoBehaviour
{
	int pre_Level;
	
	public bool SwapLevels=false;
	public int Level=0;
	public List<GameObject> Objects = new List<GameObject>();
	
	public void Awake()
	{
		//Add all children of the transform to this itemtype (which is a list, so no duplicates in there)
		//Doing it this way, so it won't screw up the layout
		for(int i = 0; i < gameObject.transform.childCount; i++)
		{
			GameObject child = gameObject.transform.GetChild(i).gameObject;
			// Children are appended after any objects assigned in the inspector, without
			// duplicates, so the list order decides what each level index shows.
			if(!Objects.Contains(child))
				Objects.Add(child);
		}
	}
	
	public void Start()
	{
		pre_Level = Level;
	}
	
	public void Update()
	{
		if(SwapLevels)
		{
			// Ticking SwapLevels steps once to the next variant, wrapping past the last index back
			// to 0.
			Level++;
			SwapLevels = false;
			
			if(Level > Objects.Count-1)
				Level = 0;
		}
		
		if(Level != pre_Level)
		{
			SetLevel(Level);
			pre_Level = Level;
		}
	}
	
	public void SetLevel(int level)
	{
		// Out-of-range levels are ignored. Only the previous object is hidden, so several objects
		// may be active at start.
		if(-1 < level && level < Objects.Count)
		{
			if(-1 < pre_Level && pre_Level < Objects.Count)
				Objects[pre_Level].SetActive(false);
			
			Objects[level].SetActive(true);
		}
	}
}
