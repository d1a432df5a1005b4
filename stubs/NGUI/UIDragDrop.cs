// Stand-in for NGUI's drag and drop: UIDragDropItem follows a drag (the messages OnDragStart,
// OnDrag(delta), OnDragEnd that UICamera sends) and is released over UICamera.hoveredObject;
// UIDragDropContainer marks where items may be dropped. The item goes back to where the drag
// began when released: what a drop means is left to the game's handlers.
using System;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    [NonSerialized] bool mDragging;
    [NonSerialized] Vector3 mStartPosition;

    protected virtual void OnDragStart()
    {
        if (!enabled || mDragging)
        {
            return;
        }
        mDragging = true;
        mStartPosition = transform.localPosition;
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (mDragging && enabled)
        {
            OnDragDropMove(delta);
        }
    }

    protected virtual void OnDragEnd()
    {
        if (!mDragging)
        {
            return;
        }
        mDragging = false;
        OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        transform.localPosition += new Vector3(delta.x, delta.y, 0f);
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        transform.localPosition = mStartPosition;
    }
}

public class UIDragDropContainer : MonoBehaviour
{
}
