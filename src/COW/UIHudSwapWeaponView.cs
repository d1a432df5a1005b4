/*
 * Fetches the swap button and its caption label, keyed BtnSwap and BtnName, from the holder's
 * UIItemReference.
 */
using UnityEngine;

namespace COW
{
	class UIHudSwapWeaponView : SolneZa.UIBaseView
	{
		public UIButton BtnSwap;
		public UILabel BtnName;

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			BtnSwap = itemReference.GetItem<UIButton>( "BtnSwap");
			BtnName = itemReference.GetItem<UILabel>( "BtnName");
		}
	}
}
