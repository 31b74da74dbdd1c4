/*
 * Snack prop that switches off its own Update at Start and plays its drop clip at the set volume
 * and pitch when Drop is called.
 */
using UnityEngine;

public class Snack : MonoBehaviour {
    public AudioClip m_DropAudioClip;
    public float m_Volume = 1f;
    public float m_Pitch = 1f;

    void Awake() {
    }

    void Start() {
        enabled = false;
    }

    void Update() {
    }

    public void Drop() {
        NGUITools.PlaySound(m_DropAudioClip, m_Volume, m_Pitch);
    }
}
