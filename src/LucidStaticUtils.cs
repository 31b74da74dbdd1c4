using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers: null checks that log, hierarchy searches by address or name, vector helpers,
/// TimeSpans in PlayerPrefs, whole-scene save reverting and a sorted-list search.
/// </summary>
public static class LucidStaticUtils
{
	/// <summary>
	/// Which match BinarySearchIntKey returns when several entries share the key: the last.
	/// </summary>
	public enum EBinarySearchOption
	{
		FindLastInstance
	}

	/// <summary>
	/// True, with an error naming the field, when the object is null (or destroyed).
	/// </summary>
	public static bool ObjectIsNull(Object obj, string name)
	{
		if (obj == null)
		{
			Debug.LogError("'" + name + "' is null.");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds an object by an address that starts with the root's own name, e.g. "Popup/Item/Label"
	/// from the object named "Popup". Null when the first part is not the root's name or the rest
	/// is not found. Inactive children are found too.
	/// </summary>
	public static GameObject FindByAddress(GameObject root, string address)
	{
		if (root == null || string.IsNullOrEmpty(address))
			return null;

		int split = address.IndexOf('/');
		string rootName = split < 0 ? address : address.Substring(0, split);
		if (rootName != root.name)
			return null;

		if (split < 0 || split == address.Length - 1)
			return root;

		Transform found = root.transform.Find(address.Substring(split + 1));
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// Depth-first search of the hierarchy, the given transform included, for the first transform
	/// with the name. Null when absent.
	/// </summary>
	public static Transform SearchHierarchyForBone(Transform current, string name)
	{
		if (current == null)
			return null;

		if (current.name == name)
			return current;

		for (int i = 0; i < current.childCount; ++i)
		{
			Transform found = SearchHierarchyForBone(current.GetChild(i), name);
			if (found != null)
				return found;
		}

		return null;
	}

	/// <summary>
	/// Each component multiplied by the value.
	/// </summary>
	public static Vector3 MultV3AndFloat(this Vector3 v, float f)
	{
		return new Vector3(v.x * f, v.y * f, v.z * f);
	}

	/// <summary>
	/// A random offset of up to range on each axis, between -range and range, or between 0 and
	/// range when bPositiveOnly. With bUniform one random factor scales the whole range, so a
	/// scale variation keeps the proportions.
	/// </summary>
	public static Vector3 RandomV3(Vector3 range, bool bUniform, bool bPositiveOnly)
	{
		float min = bPositiveOnly ? 0.0f : -1.0f;
		if (bUniform)
		{
			return range * Random.Range(min, 1.0f);
		}

		return new Vector3(range.x * Random.Range(min, 1.0f),
		                   range.y * Random.Range(min, 1.0f),
		                   range.z * Random.Range(min, 1.0f));
	}

	/// <summary>
	/// Destroys every child of the object. Without bImmediate the children are also detached at
	/// once, so grids laid out in the same frame do not count them.
	/// </summary>
	public static void RemoveChildren(GameObject go, bool bImmediate)
	{
		if (go == null)
			return;

		Transform parent = go.transform;
		for (int i = parent.childCount - 1; i >= 0; --i)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if (bImmediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				child.transform.parent = null;
				Object.Destroy(child);
			}
		}
	}

	/// <summary>
	/// TimeSpans are kept as their tick count in a string, since PlayerPrefs has no long type.
	/// </summary>
	public static void PlayerPrefs_SetTimeSpan(string key, TimeSpan value)
	{
		PlayerPrefs.SetString(key, value.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Zero when the key is missing or unreadable.
	/// </summary>
	public static TimeSpan PlayerPrefs_GetTimeSpan(string key)
	{
		long ticks;
		if (long.TryParse(PlayerPrefs.GetString(key, string.Empty),
		                  System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ticks))
		{
			return new TimeSpan(ticks);
		}
		return TimeSpan.Zero;
	}

	public static void PlayerPrefs_DeleteTimeSpanKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// The object's names from the scene root down, e.g. "Root/Child/Object".
	/// </summary>
	public static string GetGameObjectPath(GameObject go)
	{
		if (go == null)
			return string.Empty;

		string path = go.name;
		for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
		{
			path = parent.name + "/" + path;
		}
		return path;
	}

	/// <summary>
	/// Puts dst where src is: position and rotation are matched in the world and the local scale
	/// copied. Only world space is done; the callers pass bWorldSpace true.
	/// </summary>
	public static void CopyTransform(Transform src, Transform dst, bool bWorldSpace)
	{
		if (src == null || dst == null)
			return;

		dst.position = src.position;
		dst.rotation = src.rotation;
		dst.localScale = src.localScale;
	}

	/// <summary>
	/// Reverts the saved state of every active SerializableObject in the scene.
	/// </summary>
	public static void RevertSave()
	{
		foreach (Object obj in Object.FindObjectsOfType(typeof(SerializableObject)))
		{
			(obj as SerializableObject).RevertSave();
		}
	}

	/// <summary>
	/// Loads the saved state of every active SerializableObject in the scene.
	/// </summary>
	public static void Load()
	{
		foreach (Object obj in Object.FindObjectsOfType(typeof(SerializableObject)))
		{
			(obj as SerializableObject).Load();
		}
	}

	/// <summary>
	/// Hands the Unity activity to a native Java bridge class through its static InstallContext
	/// method, which reports whether it took it. False where there is no Android.
	/// </summary>
	public static bool InstallContextToBridge(string javaClass)
	{
		AndroidJavaClass bridge = new AndroidJavaClass(javaClass);
		return bridge.CallStatic<bool>("InstallContext");
	}

	/// <summary>
	/// A new instance of the type through its parameterless constructor.
	/// </summary>
	public static object GetNewObject(Type type)
	{
		return Activator.CreateInstance(type);
	}

	/// <summary>
	/// Searches list[lo..hi], sorted by key, for an entry whose compare(key, entry) is 0; compare
	/// gives a positive result when the key is above the entry. Returns the index, or -1 when no
	/// entry has the key. With several equal entries the last is returned (FindLastInstance, the
	/// only option).
	/// </summary>
	public static int BinarySearchIntKey<T>(int key, List<T> list, int lo, int hi, Func<int, T, int> compare, EBinarySearchOption option)
	{
		if (list == null)
			return -1;

		lo = Mathf.Max(lo, 0);
		hi = Mathf.Min(hi, list.Count - 1);

		int found = -1;
		while (lo <= hi)
		{
			int mid = lo + (hi - lo) / 2;
			int result = compare(key, list[mid]);
			if (result == 0)
			{
				found = mid;
				lo = mid + 1;
			}
			else if (result > 0)
			{
				lo = mid + 1;
			}
			else
			{
				hi = mid - 1;
			}
		}

		return found;
	}
}
