using UnityEngine;

/// <summary>
/// Provides the interface for saving and loading object state.
/// </summary>
public abstract class SerializableObject : MonoBehaviour {
	
	/// <summary>
	/// Subclasses define what reverting restores, alongside Save and Load.
	/// </summary>
	public abstract void RevertSave();
	public abstract void Save();
	public abstract void Load();
	
}
