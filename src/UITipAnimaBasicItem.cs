/*
 * A tip item with a friendliness slider, looked up by name after the base initialization.
 */
using UnityEngine;

public class UITipAnimaBasicItem : UITipTextItem
{
	public override void init()
	{
		base.init();
		SolneZa.UIItemReference component = base.GetComponent<SolneZa.UIItemReference>();
		if (component != null)
		{
			this.friendlySlider = component.GetItem<UISlider>("friendlySlider");
		}
	}

	/// <summary>
	/// Positive values below 0.1 are raised to 0.1 so a small friendliness still shows. For
	/// example, 0.03 becomes 0.1, while 0 stays 0.
	/// </summary>
	public void setFriendly(float friendlyValue)
	{
		if (friendlyValue > 0f && friendlyValue < this.minFriendlyBarLength)
		{
			friendlyValue = this.minFriendlyBarLength;
		}
		this.friendlySlider.value = friendlyValue;
	}

	private UISlider friendlySlider;

	private float minFriendlyBarLength = 0.1f;
}
