/*
 * Looks up one UIWidget, tipGroup, from the holder's UIItemReference during OnInit and exposes it
 * as a public field.
 */
using UnityEngine;

namespace COW
{
	public class HudTipManagerView : SolneZa.UIBaseView
	{
		public UIWidget tipGroup;

		public HudTipManagerView ()
		{
		}
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			tipGroup = itemReference.GetItem<UIWidget>( "tipGroup");
		}
	}
}
