// Stands in for NGUI's UIAtlas: the material holding the sprite sheet, and the sprites' sizes.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [System.Serializable]
    public class Sprite
    {
        public string name = "Unity Bug";
        /// <summary>The sprite's rectangle on the sheet, in pixels.</summary>
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
    }

    [SerializeField] Material material;
    [SerializeField] List<Sprite> sprites = new List<Sprite>();

    public Material spriteMaterial
    {
        get { return material; }
        set { material = value; }
    }

    public List<Sprite> spriteList
    {
        get { return sprites; }
        set { sprites = value ?? new List<Sprite>(); }
    }

    /// <summary>The sprite of that name, or null.</summary>
    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name) || sprites == null)
        {
            return null;
        }
        foreach (Sprite s in sprites)
        {
            if (s != null && s.name == name)
            {
                return s;
            }
        }
        return null;
    }
}
