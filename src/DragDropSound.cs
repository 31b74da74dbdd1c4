/*
 * Plays sounds for a drag-and-drop gesture: one clip at drag start, a looping-style drag clip
 * during movement, and a drop clip at the end. The drop handler also stops the drag clip if it is
 * still playing. All three handlers do nothing while the component is disabled.
 */
using UnityEngine;

public class DragDropSound : MonoBehaviour {
    public AudioClip dragStartClip;
    public float dragStartVolume = 1.0f;
    public float dragStartPitch = 1.0f;

    public AudioClip dragClip;
    public float dragVolume = 1.0f;
    public float dragPitch = 1.0f;
    public float dragThreashold = 1.0f;
    private AudioSource m_Source;

    public AudioClip dropClip;
    public float dropVolume = 1.0f;
    public float dropPitch = 1.0f;

    private DragDropItem m_DragDrop;

    void Awake()
    {
        m_DragDrop = GetComponent<DragDropItem>();
    }

    void OnDragDropStart()
    {
        if (!enabled)
            return;

        NGUITools.PlaySound(dragStartClip, dragStartVolume, dragStartPitch);
    }

    void OnDrag(Vector2 delta)
    {
        if (!enabled)
            return;

        // Without a DragDropItem any drag plays the sound; with one, only while it reports
        // dragging.
        if (m_DragDrop == null || m_DragDrop.IsDragging)
        {
            // The playing source is kept so a drag event does not restart the clip that is already
            // playing.
            if (m_Source != null && m_Source.isPlaying && m_Source.clip == dragClip)
                return;

            m_Source = NGUITools.PlaySound(dragClip, dragVolume, dragPitch);
        }
    }

    void OnDragDropStop()
    {
        if (!enabled)
            return;

        // Stops the source only if it still holds the drag clip, not some other sound.
        if (m_Source != null && m_Source.clip == dragClip)
        {
            m_Source.Stop();
        }

        NGUITools.PlaySound(dropClip, dropVolume, dropPitch);
    }
}
