// Stand-in for NGUI's UICamera (the UI camera that turns touches into messages), NGUITools and
// NGUIMath. A touch reaches a widget as NGUI delivers it: the messages OnPress(true), OnPress(false)
// and OnClick sent to the touched GameObject (a drag: OnDragStart, OnDrag, OnDrop, OnDragEnd). There
// is no screen to touch, so the start (Player) and the tests deliver touches through
// UICamera.SimulateClick/SimulateDrag/Notify.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> s_List = new List<UICamera>();

    /// <summary>The object under the touch.</summary>
    public static GameObject hoveredObject;

    /// <summary>Screen position of the last touch.</summary>
    public static Vector2 lastEventPosition;

    /// <summary>The camera of the UI that got the last touch.</summary>
    public static Camera currentCamera;

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    /// <summary>The camera of the first UI camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in s_List)
            {
                if (c != null && c.cachedCamera != null)
                {
                    return c.cachedCamera;
                }
            }
            return null;
        }
    }

    void OnEnable()
    {
        s_List.Add(this);
    }

    void OnDisable()
    {
        s_List.Remove(this);
    }

    /// <summary>The UI camera that draws the given layer, or null.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera c in s_List)
        {
            Camera cam = c.cachedCamera;
            if (cam != null && (cam.cullingMask & (1 << layer)) != 0)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>Sends a message to an active object, as UICamera does for each touch event.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>A tap on go: OnPress(true), OnPress(false), then OnClick.</summary>
    public static void SimulateClick(GameObject go)
    {
        Touch(go);
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    /// <summary>
    /// A touch that drags go onto target: OnPress(true), OnDragStart, OnDrag over the target,
    /// OnDrop on the target, OnDragEnd, OnPress(false), the target hovered from the move on.
    /// </summary>
    public static void SimulateDrag(GameObject go, GameObject target)
    {
        Touch(go);
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        Vector2 from = lastEventPosition;
        Touch(target);
        Notify(go, "OnDrag", lastEventPosition - from);
        Notify(target, "OnDrop", go);
        Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
    }

    static void Touch(GameObject go)
    {
        hoveredObject = go;
        if (go == null)
        {
            return;
        }
        UICamera ui = FindCameraForLayer(go.layer);
        currentCamera = ui != null ? ui.cachedCamera : mainCamera;
        if (currentCamera != null)
        {
            Vector3 p = currentCamera.WorldToScreenPoint(go.transform.position);
            lastEventPosition = new Vector2(p.x, p.y);
        }
    }
}

public static class NGUITools
{
    /// <summary>Makes an instance of prefab under parent, at the parent's origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Destroys obj; a GameObject leaves its parent at once, so layouts stop counting it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.SetParent(null, true);
        }
        Object.Destroy(obj);
    }

    public static void DestroyChildren(Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; --i)
        {
            Destroy(t.GetChild(i).gameObject);
        }
    }

    /// <summary>The top object of go's hierarchy.</summary>
    public static GameObject GetRoot(GameObject go)
    {
        return go.transform.root.gameObject;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : go.GetComponentInParent<T>();
    }

    /// <summary>A camera that draws the given layer, UI cameras first.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        UICamera ui = UICamera.FindCameraForLayer(layer);
        if (ui != null)
        {
            return ui.cachedCamera;
        }
        foreach (Camera cam in Camera.allCameras)
        {
            if ((cam.cullingMask & (1 << layer)) != 0)
            {
                return cam;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds adjustment to the depth of the panels under go (1 is answered), or, with no panel, of
    /// its widgets (2 is answered); 0 when there is neither.
    /// </summary>
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null)
        {
            return 0;
        }
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length > 0)
        {
            foreach (UIPanel p in panels)
            {
                p.depth += adjustment;
            }
            return 1;
        }
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget w in widgets)
        {
            w.depth += adjustment;
        }
        return widgets.Length > 0 ? 2 : 0;
    }

    /// <summary>Puts go's panels (or widgets) above all others.</summary>
    public static void BringForward(GameObject go)
    {
        UIPanel[] own = go.GetComponentsInChildren<UIPanel>(true);
        if (own.Length > 0)
        {
            AdjustDepth(go, AboveOthers(Object.FindObjectsOfType<UIPanel>(), own, p => p.depth));
            return;
        }
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
        AdjustDepth(go, AboveOthers(Object.FindObjectsOfType<UIWidget>(), widgets, w => w.depth));
    }

    static int AboveOthers<T>(T[] all, T[] own, System.Func<T, int> depth)
    {
        int highestOther = int.MinValue;
        int lowestOwn = int.MaxValue;
        List<T> ownList = new List<T>(own);
        foreach (T x in all)
        {
            if (!ownList.Contains(x))
            {
                highestOther = System.Math.Max(highestOther, depth(x));
            }
        }
        foreach (T x in own)
        {
            lowestOwn = System.Math.Min(lowestOwn, depth(x));
        }
        return highestOther == int.MinValue || lowestOwn > highestOther ? 0 : highestOther - lowestOwn + 1;
    }
}

public static class NGUIMath
{
    /// <summary>Moves trans (seen by myCam) over worldPos as worldCam sees it.</summary>
    public static void OverlayPosition(Transform trans, Vector3 worldPos, Camera worldCam, Camera myCam)
    {
        Vector3 viewport = worldCam.WorldToViewportPoint(worldPos);
        trans.position = myCam.ViewportToWorldPoint(viewport);
        Vector3 local = trans.localPosition;
        trans.localPosition = new Vector3(local.x, local.y, 0f);
    }
}
