// Stand-in for NGUI's UIRect and UIWidget: the base of everything NGUI draws. A widget keeps its
// colour and alpha, size (with an optional kept aspect ratio) and depth; nothing is drawn.
// UIRect.OnUpdate runs once a frame while the behaviour is enabled.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>The rect this one sits in: the nearest on the objects above it.</summary>
    public UIRect parent
    {
        get
        {
            Transform p = transform.parent;
            return p == null ? null : p.GetComponentInParent<UIRect>();
        }
    }

    /// <summary>Alpha as shown: its own times that of the rect it sits in.</summary>
    public float finalAlpha
    {
        get
        {
            UIRect outer = parent;
            return outer == null ? alpha : alpha * outer.finalAlpha;
        }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    protected virtual void OnUpdate()
    {
    }

    void Update()
    {
        OnUpdate();
    }
}

public class UIWidget : UIRect
{
    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    /// <summary>Width over height, kept when keepAspectRatio is not Free.</summary>
    public float aspectRatio = 1f;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>Sets the size; with a kept aspect ratio the named side decides the other.</summary>
    public void SetDimensions(int w, int h)
    {
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
        {
            h = Mathf.RoundToInt(w / aspectRatio);
        }
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
        {
            w = Mathf.RoundToInt(h * aspectRatio);
        }
        mWidth = w;
        mHeight = h;
    }

    /// <summary>Shown on screen: enabled, in an active hierarchy, and not fully transparent.</summary>
    public bool isVisible
    {
        get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
    }

    /// <summary>The widget's corners in world space (bottom-left, top-left, top-right, bottom-right), about its centre.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x = mWidth * 0.5f;
            float y = mHeight * 0.5f;
            Transform t = transform;
            return new[]
            {
                t.TransformPoint(-x, -y, 0f),
                t.TransformPoint(-x, y, 0f),
                t.TransformPoint(x, y, 0f),
                t.TransformPoint(x, -y, 0f),
            };
        }
    }
}
