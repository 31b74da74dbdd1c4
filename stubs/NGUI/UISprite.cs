// Stands in for NGUI's UISprite: a widget showing one sprite of an atlas, by name.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    // The scale the sprite had when first made pixel perfect, used when the atlas does not know the sprite.
    bool mHasAuthoredSize;
    Vector2 mAuthoredSize;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }

    /// <summary>
    /// Sets the scale to the sprite's size in pixels (from the atlas; a sprite the atlas does not
    /// list keeps the size it had the first time), so repeated calls do not compound a scale.
    /// </summary>
    public override void MakePixelPerfect()
    {
        Vector3 scale = transform.localScale;
        if (!mHasAuthoredSize)
        {
            mHasAuthoredSize = true;
            mAuthoredSize = new Vector2(scale.x, scale.y);
        }

        Vector2 size = mAuthoredSize;
        UIAtlas.Sprite sprite = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sprite != null)
        {
            size = new Vector2(Mathf.Round(sprite.outer.width), Mathf.Round(sprite.outer.height));
        }

        transform.localScale = new Vector3(size.x, size.y, scale.z);
        base.MakePixelPerfect();
    }
}
