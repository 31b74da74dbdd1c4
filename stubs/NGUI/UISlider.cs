// Stands in for NGUI's UISlider: a 0-1 value set by code or by pressing and dragging the slider; IsDragging tells while the user holds it.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    public Direction direction = Direction.Horizontal;

    /// <summary>The slider's full length in UI units; a drag of that many units moves the value from 0 to 1.</summary>
    public Vector2 fullSize = new Vector2(100f, 20f);

    [SerializeField] float rawValue = 1f;

    /// <summary>Clamped to 0..1.</summary>
    public float sliderValue
    {
        get { return rawValue; }
        set { rawValue = Mathf.Clamp01(value); }
    }

    /// <summary>True between the user's press on the slider and its release.</summary>
    public bool IsDragging
    {
        get;
        private set;
    }

    void OnPress(bool pressed)
    {
        IsDragging = enabled && pressed;
    }

    void OnDrag(Vector2 delta)
    {
        if (!enabled || !IsDragging)
        {
            return;
        }

        float length = direction == Direction.Horizontal ? fullSize.x : fullSize.y;
        float moved = direction == Direction.Horizontal ? delta.x : delta.y;
        if (length > 0f)
        {
            sliderValue = rawValue + moved * UIRoot.GetPixelSizeAdjustment(gameObject) / length;
        }
    }

    void OnDisable()
    {
        IsDragging = false;
    }
}
