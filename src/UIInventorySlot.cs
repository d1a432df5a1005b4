/*
 * Displays one inventory item in a slot: its icon, count, name, sell price, level or fish size
 * with a tinted background, tool durability, and how much water a watering can holds. Awake hides
 * the optional widgets and calls clean. After that, setData either fills the slot from an ItemBase
 * or empties it. Most widget references are null-checked, so one script can serve slot prefabs
 * that lack some of these parts. The sell-mode flag is kept across setData calls, so a new item
 * shows either its price or its name, matching the mode already chosen. isEmpty is set true by
 * clean and false only when setIcon receives a non-empty sprite name.
 */
using System.Collections.Generic;
using COW;
using DG.Tweening;
using UnityEngine;
using Winter;

public class UIInventorySlot : MonoBehaviour
{
	private void Awake()
	{
		// The durability bar is hidden through its alpha rather than by deactivating it, because
		// setDurability shows and hides it the same way.
		if (this.durabilityBar != null)
		{
			this.durabilityBar.alpha = 0f;
		}
		if (this.waterCanProgressBar != null)
		{
			this.waterCanProgressBar.gameObject.SetActive(false);
			this.iconNoWater.gameObject.SetActive(false);
		}
		if (this.remainWaterGroup != null)
		{
			this.remainWaterGroup.SetActive(false);
			this.remainWaterLabel.gameObject.SetActive(false);
		}
		this.setPlusIconEnable(false);
		if (this.lvGroup != null)
		{
			this.lvGroup.SetActive(false);
		}
		// bgs is built only when bg_good exists. Its order (common, good, perfect, rare) gives the
		// indices 1 to 3 that switchToDragingMode uses, and it is the list passed to
		// UIUtils.changeUISpriteColorByLv.
		if (this.bg_good != null)
		{
			this.bgs = new List<UISprite>();
			this.bgs.Add(this.bg_common);
			this.bgs.Add(this.bg_good);
			this.bg_good.gameObject.SetActive(false);
			this.bgs.Add(this.bg_perfect);
			this.bg_perfect.gameObject.SetActive(false);
			this.bgs.Add(this.bg_rare);
			this.bg_rare.gameObject.SetActive(false);
		}
		if (this.sellPriceGroup != null)
		{
			this.sellPriceGroup.SetActive(false);
		}
		this.clean();
	}

	private void Start()
	{
	}

	/// <summary>
	/// The flag is stored even when the slot has no data, so a later setData applies it. The
	/// widgets change only when data is present: sell mode shows the price group and hides the name
	/// label.
	/// </summary>
	public void enableSellMode(bool tog)
	{
		this._enabledSellMode = tog;
		if (this.sellPriceGroup != null && this._dat != null)
		{
			this.sellPriceGroup.SetActive(tog);
			if (this.nameLabel != null)
			{
				this.nameLabel.gameObject.SetActive(!tog);
			}
		}
	}

	/// <summary>
	/// A null item empties the slot and restores the name label in place of the price. A non-null
	/// item fills the common widgets first, then the type-specific ones below.
	/// </summary>
	public void setData(ItemBase dat)
	{
		this._dat = dat;
		if (this._dat == null)
		{
			this.clean();
			if (this.sellPriceGroup != null)
			{
				this.sellPriceGroup.SetActive(false);
				if (this.nameLabel != null)
				{
					this.nameLabel.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			this.setIcon(this._dat.GetIcon());
			// hideOnlyOne is true, so a stack of exactly one shows no amount.
			this.setAmount(this._dat.GetCount(0), true);
			this.setItemName(this._dat.GetLocalizedName());
			if (this.sellPriceLabel != null)
			{
				this.sellPriceLabel.text = this._dat.GetSellPrice_All().ToString();
			}
			if (this.sellPriceGroup != null)
			{
				this.sellPriceGroup.SetActive(this._enabledSellMode);
				if (this.nameLabel != null)
				{
					this.nameLabel.gameObject.SetActive(!this._enabledSellMode);
				}
			}
			switch (this._dat.GetItemType())
			{
			case EItemType.EItem_Farming:
			case EItemType.EItem_Animal:
			case EItemType.EItem_Fish:
			case EItemType.EItem_Dish:
				if (this.lvGroup != null)
				{
					this.lvGroup.SetActive(true);
					// The cast to ItemEntity applies to these four types, and the last entry of
					// LevelList is the level displayed.
					int level = (this._dat as ItemEntity).LevelList[(this._dat as ItemEntity).LevelList.Count - 1];
					if (this._dat.GetItemType() == EItemType.EItem_Fish)
					{
						// For fish, the label shows a size string instead of a level, and level is
						// set to 0 so the colour helpers below receive 0 for fish.
						this.lvLabel.text = UIUtils.GetFishSize(this._dat.GetDataID(), level);
						level = 0;
					}
					else
					{
						this.lvLabel.text = "Lv." + level;
					}
					UIUtils.changeLabelColorByLv(this.lvLabel, level);
					if (this.bgs != null)
					{
						UIUtils.changeUISpriteColorByLv(this.bgs, level);
					}
				}
				if (this.remainWaterGroup != null)
				{
					this.remainWaterGroup.SetActive(false);
				}
				break;
			case EItemType.EItem_Tool:
			{
				ToolEntity toolEntity = this._dat as ToolEntity;
				// The ratio is current durability over the tool's maximum. For example, 30 of 100
				// gives 0.3 and the bar shows. 100 of 100 gives 1, which setDurability treats as
				// hidden.
				this.setDurability((float)toolEntity.Durability / toolEntity.GetData().Durability);
				if (this.lvGroup != null)
				{
					this.lvGroup.SetActive(false);
				}
				// For watering cans, Size is the remaining water: 0 hides the amount label and
				// shows the no-water icon, and any other value shows the number.
				if (toolEntity.GetData().ToolType == EToolType.ETool_WaterCan)
				{
					if (this.remainWaterGroup != null)
					{
						this.remainWaterGroup.SetActive(true);
						this.remainWaterLabel.text = toolEntity.Size.ToString();
						if (this.remainWaterLabel != null)
						{
							this.remainWaterLabel.gameObject.SetActive(toolEntity.Size != 0u);
						}
						if (this.iconNoWater != null)
						{
							this.iconNoWater.gameObject.SetActive(toolEntity.Size == 0u);
						}
					}
				}
				else if (this.remainWaterGroup != null)
				{
					this.remainWaterGroup.SetActive(false);
				}
				break;
			}
			default:
				if (this.lvGroup != null)
				{
					this.lvGroup.SetActive(false);
				}
				if (this.remainWaterGroup != null)
				{
					this.remainWaterGroup.SetActive(false);
				}
				break;
			}
		}
	}

	public ItemBase getData()
	{
		return this._dat;
	}

	/// <summary>
	/// True after clean and false once setIcon gets a non-empty name. An item whose icon is empty
	/// therefore leaves the slot reported as empty.
	/// </summary>
	public bool isEmpty
	{
		get
		{
			return this.mIsEmpty;
		}
	}

	public void setItemName(string str)
	{
		if (this.nameLabel != null)
		{
			this.nameLabel.text = str;
		}
	}

	/// <summary>
	/// Turning this off also hides the no-water icon and the water label. Turning it on only shows
	/// the bar and leaves those two to setWaterCanProgress.
	/// </summary>
	public void setWaterCanEnable(bool tog)
	{
		if (this.waterCanProgressBar != null)
		{
			this.waterCanProgressBar.gameObject.SetActive(tog);
		}
		if (!tog)
		{
			if (this.iconNoWater != null)
			{
				this.iconNoWater.gameObject.SetActive(false);
			}
			if (this.remainWaterLabel != null)
			{
				this.remainWaterLabel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A value of 0 or less shows the no-water icon and hides the amount label. For example, 0.4
	/// sets the bar to 0.4, shows the label and hides the icon.
	/// </summary>
	public void setWaterCanProgress(float remainWater)
	{
		if (this.waterCanProgressBar != null)
		{
			this.waterCanProgressBar.value = remainWater;
			if (this.remainWaterLabel != null)
			{
				this.remainWaterLabel.gameObject.SetActive(remainWater > 0f);
			}
			this.iconNoWater.gameObject.SetActive(remainWater <= 0f);
		}
	}

	/// <summary>
	/// Hides all four background sprites and the name, and forces the icon on, so only the icon and
	/// any overlays this method leaves untouched remain visible.
	/// </summary>
	public void switchToDragingMode()
	{
		if (this.bg_common != null)
		{
			this.bg_common.gameObject.SetActive(false);
			if (this.bgs != null)
			{
				// Indices 1 to 3 are the good, perfect and rare backgrounds, following the order
				// set in Awake.
				this.bgs[1].gameObject.SetActive(false);
				this.bgs[2].gameObject.SetActive(false);
				this.bgs[3].gameObject.SetActive(false);
			}
			this.itemIconSpr.enabled = true;
			this.nameLabel.gameObject.SetActive(false);
		}
	}

	public void switchToBtnMode()
	{
	}

	public void setIndex(uint idx)
	{
		this._itemSlotIdx = idx;
	}

	public uint itemSlotIdx
	{
		get
		{
			return this._itemSlotIdx;
		}
	}

	/// <summary>
	/// Forces the amount label on whatever the text says, and does not touch amountGroup, unlike
	/// setAmount.
	/// </summary>
	public void setLabel(string txt)
	{
		this.amountLabel.enabled = true;
		this.amountLabel.text = txt;
	}

	public void setLabelColor(Color col)
	{
		this.amountLabel.color = col;
	}

	/// <summary>
	/// With hideOnlyOne, 1 hides the amount, 0 always hides it, and 5 shows "x5". Without
	/// hideOnlyOne, 1 shows "x1". The text is written even while hidden.
	/// </summary>
	public void setAmount(uint num, bool hideOnlyOne = true)
	{
		if (this.amountLabel != null)
		{
			if (hideOnlyOne && num == 1u)
			{
				this.amountLabel.enabled = false;
				if (this.amountGroup != null)
				{
					this.amountGroup.SetActive(false);
				}
			}
			else
			{
				this.amountLabel.enabled = (num != 0u);
				if (this.amountGroup != null)
				{
					this.amountGroup.SetActive(num != 0u);
				}
			}
			this.amountLabel.text = "x" + num;
		}
	}

	/// <summary>
	/// An empty id disables the sprite. This method can only clear mIsEmpty, never set it, so
	/// resetting to empty is left to clean.
	/// </summary>
	public void setIcon(string atlasId)
	{
		if (atlasId != string.Empty)
		{
			this.mIsEmpty = false;
		}
		if (this.itemIconSpr != null)
		{
			this.itemIconSpr.enabled = (atlasId != string.Empty);
			this.itemIconSpr.spriteName = atlasId;
		}
	}

	/// <summary>
	/// The bar shows only for values strictly between 0 and 1. For example, 0.3 shows a bar at 0.3,
	/// while 1 (full) or 0 hides it.
	/// </summary>
	public void setDurability(float dur)
	{
		if (this.durabilityBar != null)
		{
			if (dur >= 1f || dur <= 0f)
			{
				this.durabilityBar.alpha = 0f;
			}
			else
			{
				this.durabilityBar.alpha = 1f;
				this.durabilityBar.value = dur;
			}
		}
	}

	public void setPlusIconEnable(bool tog)
	{
		if (this.plusIcon != null)
		{
			this.plusIcon.gameObject.SetActive(tog);
		}
	}

	/// <summary>
	/// Null, or a single zero level, hides the group. Otherwise only the first entry is shown, so
	/// {3, 5} displays "Lv.3".
	/// </summary>
	public void showLevels(List<byte> lvs = null)
	{
		if (this.lvGroup != null)
		{
			if (lvs == null || (lvs.Count == 1 && lvs[0] == 0))
			{
				this.lvGroup.SetActive(false);
			}
			else
			{
				this.lvGroup.SetActive(true);
				this.lvLabel.text = "Lv." + lvs[0];
			}
		}
	}

	public void hideLevels()
	{
		if (this.lvGroup != null)
		{
			this.lvGroup.SetActive(false);
		}
	}

	/// <summary>
	/// Selected raises the background to y -6, the icon to y 8 and the height to 98. Unselected
	/// uses -30, 3 and 50. All three tweens are joined, so they run together over 0.8 seconds with
	/// an elastic ease.
	/// </summary>
	public void setBgSelected(bool tog)
	{
		if (this.bg_common != null)
		{
			this.bgTweenSequence = DOTween.Sequence();
			float bgY;
			int height;
			float iconY;
			if (tog)
			{
				bgY = -6f;
				iconY = 8f;
				height = 98;
			}
			else
			{
				bgY = -30f;
				iconY = 3f;
				height = 50;
			}
			this.bgTweenSequence.Join(this.bg_common.transform.DOLocalMoveY(bgY, 0.8f, false).SetEase(Ease.OutElastic));
			this.bgTweenSequence.Join(this.itemIconSpr.transform.DOLocalMoveY(iconY, 0.8f, false).SetEase(Ease.OutElastic));
			// The sprite height is an int property, so it is tweened through getter and setter
			// delegates.
			this.bgTweenSequence.Join(DOTween.To(() => this.bg_common.height, delegate(int x)
			{
				this.bg_common.height = x;
			}, height, 0.8f).SetEase(Ease.OutElastic));
		}
	}

	/// <summary>
	/// Only the widgets and the empty flag are reset here. The item reference itself is cleared by
	/// setData(null).
	/// </summary>
	public void clean()
	{
		this.mIsEmpty = true;
		this.setAmount(0u, true);
		this.setIcon(string.Empty);
		this.setDurability(1f);
		this.setWaterCanEnable(false);
		this.setPlusIconEnable(false);
		this.showLevels(null);
		this.setItemName(string.Empty);
		if (this.remainWaterGroup != null)
		{
			this.remainWaterGroup.SetActive(false);
		}
	}

	private void changeLabelColorByLv(UILabel lab, int lv)
	{
	}

	public UISprite itemIconSpr;

	public UISlider durabilityBar;

	public UISlider waterCanProgressBar;

	public GameObject amountGroup;

	public UILabel amountLabel;

	public GameObject remainWaterGroup;

	public UISprite iconNoWater;

	public UILabel remainWaterLabel;

	public GameObject sellPriceGroup;

	public UILabel sellPriceLabel;

	public UISprite plusIcon;

	public GameObject lvGroup;

	public UILabel lvLabel;

	public UILabel nameLabel;

	public UISprite bg_common;

	public UISprite bg_good;

	public UISprite bg_perfect;

	public UISprite bg_rare;

	public uint posIdx;

	/// <summary>
	/// Background sprites in quality order. This is null when the prefab has no bg_good.
	/// </summary>
	private List<UISprite> bgs;

	private uint _itemSlotIdx;

	public bool isTool;

	public ToolData toolData;

	public ItemData itemData;

	private ItemBase _dat;

	/// <summary>
	/// Remembered sell-mode state, reapplied by each setData.
	/// </summary>
	private bool _enabledSellMode;

	private bool mIsEmpty = true;

	/// <summary>
	/// The most recent selection tween, replaced on every setBgSelected call.
	/// </summary>
	private Sequence bgTweenSequence;
}
