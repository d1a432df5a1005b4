/*
 * Keeps a growing pool of notification banners stacked on screen. init registers the template
 * banner and records its position as the slot where every new message appears. Each AddSideInfo
 * pushes the visible banners up, then shows a reused or newly cloned banner at that position for
 * three seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISideInfoBannerGroup : UIWidget
{
	public virtual void init()
	{
		SolneZa.UIItemReference component = base.GetComponent<SolneZa.UIItemReference>();
		if (component != null)
		{
			this.sideInfoBanner = component.GetItem<UISideInfoBanner>("sideInfoBanner");
			this.sideInfoBanner.init();
			this.sideInfoBannerInsts.Add(this.sideInfoBanner);
			this._originalPos = this.sideInfoBanner.transform.localPosition;
		}
	}

	public void AddSideInfo(string iconName, int amountCount)
	{
		UISideInfoBanner uisideInfoBanner = null;
		// Only banners still showing are moved. The banner about to be reused is idle, so it stays
		// at the starting position.
		for (int i = 0; i < this.sideInfoBannerInsts.Count; i++)
		{
			uisideInfoBanner = this.sideInfoBannerInsts[i];
			if (!uisideInfoBanner.isIdle)
			{
				uisideInfoBanner.MoveUp(UISideInfoBannerGroup.SIDE_INFO_SPACING);
			}
		}
		UISideInfoBanner idleSideInfoBanner = this.GetIdleSideInfoBanner();
		idleSideInfoBanner.show(UISideInfoBannerGroup.INFO_DURATION);
		idleSideInfoBanner.icon = iconName;
		idleSideInfoBanner.setAmount(amountCount);
	}

	/// <summary>
	/// Takes the first idle banner in list order and resets its position. If every banner is busy,
	/// it clones the template under the same parent and adds the clone to the pool, so the pool
	/// grows only while all banners are in use.
	/// </summary>
	private UISideInfoBanner GetIdleSideInfoBanner()
	{
		UISideInfoBanner uisideInfoBanner = null;
		bool found = false;
		for (int i = 0; i < this.sideInfoBannerInsts.Count; i++)
		{
			uisideInfoBanner = this.sideInfoBannerInsts[i];
			if (uisideInfoBanner.isIdle)
			{
				found = true;
				uisideInfoBanner.transform.localPosition = this._originalPos;
				break;
			}
		}
		if (!found)
		{
			uisideInfoBanner = UnityEngine.Object.Instantiate<UISideInfoBanner>(this.sideInfoBanner, this.sideInfoBanner.parent.transform);
			uisideInfoBanner.transform.localPosition = this._originalPos;
			uisideInfoBanner.init();
			this.sideInfoBannerInsts.Add(uisideInfoBanner);
		}
		return uisideInfoBanner;
	}

	/// <summary>
	/// Negative because MoveUp subtracts it, so each newer message raises the older ones by 30.
	/// </summary>
	private static float SIDE_INFO_SPACING = -30f;

	private static float INFO_DURATION = 3f;

	public UISideInfoBanner sideInfoBanner;

	private List<UISideInfoBanner> sideInfoBannerInsts = new List<UISideInfoBanner>();

	private Vector3 _originalPos;
}
