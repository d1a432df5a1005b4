/*
 * Drag handler for inventory and stall slots that tracks a drag through two static fields shared
 * by every instance: DRAG_SOURCE, the dimmed widget being dragged, and DRAG_TARGET, the container
 * under the pointer. A drag starts only from a non-empty slot and copies its data into the slot
 * under the pointer, which is switched to dragging mode. Moving sends dragIn and dragOut as
 * containers are entered and left, and releasing over a container whose dropAble is true fires
 * onItemDrop. Ending restores the source's alpha and clears the source.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UIInventoryDragSlot : UIDragDropItem
{
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();
    public List<EventDelegate> onItemDrop = new List<EventDelegate>();

    private static UIWidget DRAG_SOURCE;
    public static UIBaseDragDropContainer DRAG_TARGET;
    public EventDelegate call;
	public int type;


	protected override void OnDragStart()
	{
		if (base.enabled)
		{

            // The inventory slot is checked first; the stall branch runs only when there is no
            // inventory slot or that slot is empty.
            if (this.GetComponentInChildren<UIInventorySlot>() != null && !this.GetComponentInChildren<UIInventorySlot>().isEmpty)
		    {
			    base.OnDragStart();
			    // The first UIWidget on this object or its children becomes the shared source and
			    // stays at 30% alpha until OnDragEnd.
			    UIInventoryDragSlot.DRAG_SOURCE = base.GetComponentInChildren<UIWidget>();
			    UIInventoryDragSlot.DRAG_SOURCE.alpha = 0.3f;
			
			    UIInventorySlot sourceSlot = UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponentInChildren<UIInventorySlot>();


			    // The listeners are taken from the UIInventoryDragSlot on the source widget's own
			    // object, so that component must sit on the same object as the widget.
			    EventDelegate.Execute(UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponent<UIInventoryDragSlot>().onDragStart);
			    // The object under the pointer must carry an inventory slot, or this throws; it
			    // receives a copy of this slot's data.
			    UIInventorySlot component = UICamera.hoveredObject.GetComponent<UIInventorySlot>();
			    component.setData(this.GetComponentInChildren<UIInventorySlot>().getData());
			    component.switchToDragingMode();
		    }
            else if (this.GetComponentInChildren<UIStallItemSlot>() != null && !this.GetComponentInChildren<UIStallItemSlot>().isEmpty)
            {
                base.OnDragStart();
                UIInventoryDragSlot.DRAG_SOURCE = base.GetComponentInChildren<UIWidget>();
                UIInventoryDragSlot.DRAG_SOURCE.alpha = 0.3f;

                UIStallItemSlot sourceSlot = UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponentInChildren<UIStallItemSlot>();


                EventDelegate.Execute(UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponent<UIInventoryDragSlot>().onDragStart);
                UIStallItemSlot component = UICamera.hoveredObject.GetComponent<UIStallItemSlot>();
                component.setData(this.GetComponentInChildren<UIStallItemSlot>().getData());
                component.switchToDragingMode();
                // Only the stall branch brings the dragged copy forward in draw order.
                NGUITools.BringForward(component.gameObject);
            }
        }
	}
	
	protected override void OnDragEnd()
	{
		base.OnDragEnd();
		// If no source was set, for example after a second end, nothing runs.
		if (UIInventoryDragSlot.DRAG_SOURCE != null)
		{
            UIInventorySlot sourceSlot = UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponentInChildren<UIInventorySlot>();

			EventDelegate.Execute(UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponent<UIInventoryDragSlot>().onDragEnd);
			UIInventoryDragSlot.DRAG_SOURCE.alpha = 1f;
			UIInventoryDragSlot.DRAG_SOURCE = null;
		}
	}

	protected override void OnDragDropMove(Vector2 delta)
	{
		base.OnDragDropMove(delta);
		GameObject hoveredObject = UICamera.hoveredObject;
		if (hoveredObject != null)
		{
			UIBaseDragDropContainer component = hoveredObject.GetComponent<UIBaseDragDropContainer>();
			if (component != null)
			{
				// Entering a different container first sends dragOut to the old one; dragIn is
				// then sent on every move, even while the pointer stays on the same container.
				if (UIInventoryDragSlot.DRAG_TARGET != null && UIInventoryDragSlot.DRAG_TARGET != component)
				{
					UIInventoryDragSlot.DRAG_TARGET.dragOut(UIInventoryDragSlot.DRAG_SOURCE.gameObject);
				}
				UIInventoryDragSlot.DRAG_TARGET = component;
				UIInventoryDragSlot.DRAG_TARGET.dragIn(UIInventoryDragSlot.DRAG_SOURCE.gameObject);
			}
			else if (UIInventoryDragSlot.DRAG_TARGET != null)
			{
				// Leaving all containers sends dragOut once and clears the target.
				UIInventoryDragSlot.DRAG_TARGET.dragOut(UIInventoryDragSlot.DRAG_SOURCE.gameObject);
				UIInventoryDragSlot.DRAG_TARGET = null;
			}
		}
		else if (UIInventoryDragSlot.DRAG_TARGET != null)
		{
			UIInventoryDragSlot.DRAG_TARGET.dragOut(UIInventoryDragSlot.DRAG_SOURCE.gameObject);
			UIInventoryDragSlot.DRAG_TARGET = null;
		}
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		// Only a release over a container counts as a drop. Both the previous target and the
		// surface get dragOut(null) to clear their hover state before dropAble is checked.
		if (surface != null && surface.GetComponent<UIBaseDragDropContainer>() != null)
		{
			if (UIInventoryDragSlot.DRAG_TARGET != null)
			{
				UIInventoryDragSlot.DRAG_TARGET.dragOut(null);
			}
			UIInventoryDragSlot.DRAG_TARGET = surface.GetComponent<UIBaseDragDropContainer>();
			
			if (UIInventoryDragSlot.DRAG_TARGET != null)
			{
				UIInventoryDragSlot.DRAG_TARGET.dragOut(null);
                // The base dropAble getter returns true, so a release over a base container always
                // fires onItemDrop.
                if (UIInventoryDragSlot.DRAG_TARGET.dropAble)
                {
                    UIInventorySlot sourceSlot = UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponentInChildren<UIInventorySlot>();
                    // The drop listeners run on the source slot, not on the target, and
                    // DRAG_TARGET stays set after the release.
                    EventDelegate.Execute(UIInventoryDragSlot.DRAG_SOURCE.gameObject.GetComponent<UIInventoryDragSlot>().onItemDrop);
                }
			}
		}
		// The base release runs after the drop listeners.
		base.OnDragDropRelease(surface);
	}
}
