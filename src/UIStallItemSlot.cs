/*
 * Displays one item offered at a stall: name, icon, price, count, selection frame and sold-out
 * overlay. init runs clean once, from either Start or the first setData, whichever comes first.
 * setData clears the slot and then shows the name, price and icon widgets even for null data,
 * using "item_default" when there is no icon. Count and price are set separately through setCount
 * and setPrice.
 */
using System.Collections.Generic;
using UnityEngine;
using Winter;

public class UIStallItemSlot : MonoBehaviour
{
	public bool isEmpty
	{
		get
		{
			return this.mIsEmpty;
		}
	}

	public bool isSoldout
	{
		get
		{
			return this._soldout;
		}
		// Setting this also shows or hides the sold-out overlay. clean resets the flag and hides
		// the overlay directly, without going through this setter.
		set
		{
			this._soldout = value;
			this.soldoutContainer.gameObject.SetActive(this._soldout);
		}
	}

	private void Start()
	{
		this.init();
	}

	private void init()
	{
		// Guards against clearing twice when setData runs before Start.
		if (!this.isInited)
		{
			this.isInited = true;
			this.clean();
		}
	}

	public void setData(ItemBase dat)
	{
		this.init();
		// clean hides the amount and clears the sold-out state, so callers set the count, price
		// and sold-out flag after this.
		this.clean();
		this._dat = dat;
		// The slot counts as filled even when dat is null.
		this.mIsEmpty = false;
		this.nameLabel.gameObject.SetActive(true);
		this.priceLabel.gameObject.SetActive(true);
		this.priceIcon.gameObject.SetActive(true);
		this.itemIcon.gameObject.SetActive(true);
		if (dat != null)
		{
			this.nameLabel.text = dat.GetLocalizedName();
			if (dat.GetIcon() != string.Empty)
			{
				this.itemIcon.spriteName = dat.GetIcon();
			}
			else
			{
				this.itemIcon.spriteName = "item_default";
			}
		}
		else
		{
			this.nameLabel.text = string.Empty;
			this.itemIcon.spriteName = "item_default";
		}
	}

	public void setCount(uint count)
	{
		// The count shows only above 1. For example, 3 shows "x3", and 1 or 0 stays hidden.
		this.amountLabel.gameObject.SetActive(count > 1u);
		this.amountLabel.text = "x" + count;
	}

	public void setPrice(ushort price)
	{
		this.priceLabel.text = price.ToString();
	}

	public void setSelected(bool tog)
	{
		this.selectedFrame.gameObject.SetActive(tog);
	}

	/// <summary>
	/// Brings the slot forward so it draws above its siblings, and removes the icon panel's
	/// clipping so the icon is not cut off by the panel bounds while it moves.
	/// </summary>
	public void switchToDragingMode()
	{
		NGUITools.BringForward(base.gameObject);
		this.selectedFrame.gameObject.SetActive(false);
		this.itemIconContainer.clipping = UIDrawCall.Clipping.None;
		this.boxModeContainer.SetActive(false);
	}

	public ItemBase getData()
	{
		return this._dat;
	}

	public void clean()
	{
		this.mIsEmpty = true;
		this._soldout = false;
		this.lvGroup.SetActive(false);
		this.selectedFrame.gameObject.SetActive(false);
		this.amountLabel.gameObject.SetActive(false);
		this.nameLabel.gameObject.SetActive(false);
		this.priceLabel.gameObject.SetActive(false);
		this.itemIcon.gameObject.SetActive(false);
		this.priceIcon.gameObject.SetActive(false);
		this.soldoutContainer.gameObject.SetActive(false);
		this._dat = null;
	}

	public GameObject lvGroup;

	public UILabel lvLabel;

	public UISprite selectedFrame;

	public UILabel amountLabel;

	public UIPanel itemIconContainer;

	public UISprite itemIcon;

	public UILabel priceLabel;

	public UILabel nameLabel;

	public UISprite priceIcon;

	public UISprite bg;

	public GameObject boxModeContainer;

	public UIPanel soldoutContainer;

	public uint slotIdx;

	public List<EventDelegate> onSexChange = new List<EventDelegate>();

	private ItemBase _dat;

	private bool mIsEmpty = true;

	private bool isInited;

	private bool _soldout;
}
