/*
 * Base drop container: dragIn remembers the dragged object, dragOut does nothing, and dropAble
 * reads true whatever was assigned. Subclasses override these to react to drags.
 */
using UnityEngine;

public class UIBaseDragDropContainer : UIDragDropContainer
{
    private     GameObject    dropTarget;

    private bool _dropAble = true;

    public virtual void dragIn(GameObject target=null)
    {
        this.dropTarget = target;
    }

    public virtual void dragOut(GameObject target=null)
    {
        if (target != null)
        {
        }
    }

    public virtual bool dropAble
    {
        get
        {
            return true;
        }
        set
        {
            this._dropAble = value;
        }
    }
}
