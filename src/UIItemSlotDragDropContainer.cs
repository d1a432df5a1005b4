/*
 * A drag-drop slot container that, after the base class handles each event, tints its background
 * yellow-green while something is dragged over it and resets it to white on drag-out.
 */
using System;
using UnityEngine;

public class UIItemSlotDragDropContainer : UIBaseDragDropContainer
{
	private static Color COLOR_DRAGOUT = new Color(1f, 1f, 1f);

	private static Color COLOR_DRAGIN = new Color(0.9f, 1f, 0f);

	public UISprite itemSlotBg;

	private bool _isStorageBox;

	private void Start()
	{
	}

	public override void dragIn(GameObject target = null)
	{
		base.dragIn(target);
		if (this.itemSlotBg.color != UIItemSlotDragDropContainer.COLOR_DRAGIN)
		{
			// Objects whose name contains "Clone", which Unity adds to instantiated copies, are
			// not tinted on drag-in, although drag-out still resets their colour.
			if (base.gameObject.name.IndexOf("Clone") == -1)
			{
				this.itemSlotBg.color = UIItemSlotDragDropContainer.COLOR_DRAGIN;
			}
		}
	}

	public override void dragOut(GameObject target = null)
	{
		base.dragOut(target);
		if (this.itemSlotBg.color != UIItemSlotDragDropContainer.COLOR_DRAGOUT)
		{
			this.itemSlotBg.color = UIItemSlotDragDropContainer.COLOR_DRAGOUT;
		}
	}

	public bool isStorageBox
	{
		get
		{
			return this._isStorageBox;
		}
		set
		{
			this._isStorageBox = value;
		}
	}
}
