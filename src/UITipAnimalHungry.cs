/*
 * Runs the base tip initialization and adds no behaviour of its own.
 */
using UnityEngine;

public class UITipAnimalHungry : UITipTextItem
{
	public override void init()
	{
		base.init();
		SolneZa.UIItemReference component = base.GetComponent<SolneZa.UIItemReference>();
		if (component != null)
		{
		}
	}
}
