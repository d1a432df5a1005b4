// Stand-in for NGUI's sprites: UISprite (a named sprite of a UIAtlas), UITexture (a whole texture
// with its uv rectangle), UIAtlas and UISpriteData. Atlases are art: an atlas answers
// the sprites its spriteList names and, for a name it does not list, a blank 100x100 sprite.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>The sprite's entry in its atlas; null without an atlas or a name.</summary>
    public UISpriteData GetAtlasSprite()
    {
        return mAtlas == null || string.IsNullOrEmpty(mSpriteName) ? null : mAtlas.GetSprite(mSpriteName);
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}

[Serializable]
public class UISpriteData
{
    public string name;
    public int x;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    /// <summary>The material holding the atlas texture.</summary>
    public Material spriteMaterial;

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UISpriteData s in spriteList)
        {
            if (s.name == name)
            {
                return s;
            }
        }
        UISpriteData blank = new UISpriteData { name = name, width = 100, height = 100 };
        spriteList.Add(blank);
        return blank;
    }
}
