// Stand-in for NGUI's layout and panel classes: UIGrid (lays its children out in cells), UIScrollView,
// UIPanel (a group of widgets with its own alpha, depth and clipping), UIDrawCall.Clipping and UIRoot
// (the UI's design size against the screen).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    /// <summary>Cells to a row; 0 puts every child on one row.</summary>
    public int maxPerLine;

    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>NGUI slides the children into place; here they are placed at once either way.</summary>
    public bool animateSmoothly;

    void Start()
    {
        Reposition();
    }

    /// <summary>The children that take a cell (the active ones), in hierarchy order.</summary>
    List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        return list;
    }

    /// <summary>Places each child in its cell: the first at (0, 0), x growing right and y down.</summary>
    public void Reposition()
    {
        Place(GetChildList());
    }

    /// <summary>Takes t out of the layout and closes the gap; false if t is not laid out here.</summary>
    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (!list.Remove(t))
        {
            return false;
        }
        Place(list);
        return true;
    }

    void Place(List<Transform> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            Transform t = list[i];
            t.localPosition = new Vector3(cell * cellWidth, -line * cellHeight, t.localPosition.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    public UIProgressBar verticalScrollBar;

    /// <summary>The content is taller than the panel's view, so it can scroll up and down.</summary>
    public bool shouldMoveVertically
    {
        get
        {
            UIPanel panel = GetComponent<UIPanel>();
            float viewHeight = panel != null ? panel.GetViewSize().y : Screen.height;
            float top = float.MinValue;
            float bottom = float.MaxValue;
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
            {
                if (w.gameObject == gameObject)
                {
                    continue;
                }
                float y = transform.InverseTransformPoint(w.transform.position).y;
                top = Math.Max(top, y + w.height * 0.5f);
                bottom = Math.Min(bottom, y - w.height * 0.5f);
            }
            return top > bottom && top - bottom > viewHeight;
        }
    }

    /// <summary>Back to the top of the content. Nothing drags the view here, so only the bar moves.</summary>
    public void ResetPosition()
    {
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 0f;
        }
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    /// <summary>The mask of TextureMask clipping.</summary>
    public Texture2D clipTexture;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>The clipped area: centre x, y and size z (width), w (height).</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    /// <summary>The visible size: the clip area when clipped, else the UI root's view of the screen.</summary>
    public Vector2 GetViewSize()
    {
        if (clipping != UIDrawCall.Clipping.None)
        {
            return new Vector2(mClipRange.z, mClipRange.w);
        }
        UIRoot root = GetComponentInParent<UIRoot>();
        float h = root != null ? root.activeHeight : Screen.height;
        return new Vector2(h * Screen.width / Screen.height, h);
    }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>The design size the UI is laid out for.</summary>
    public int manualWidth = 1280;
    public int manualHeight = 720;

    /// <summary>Which design side is kept on screen; both keeps the whole design visible.</summary>
    public bool fitWidth;
    public bool fitHeight = true;

    /// <summary>The UI's height in its own units for the current screen.</summary>
    public int activeHeight
    {
        get
        {
            float aspect = (float)Screen.width / Screen.height;
            float designAspect = (float)manualWidth / manualHeight;
            if (fitWidth && (!fitHeight || aspect < designAspect))
            {
                return Mathf.RoundToInt(manualWidth / aspect);
            }
            return manualHeight;
        }
    }

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get { return (float)activeHeight / Screen.height; }
    }
}
