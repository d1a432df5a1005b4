/*
 * Fetches a single UIButton under the key "InventoryBtn" from the holder's UIItemReference when
 * OnInit runs.
 */
using UnityEngine;

namespace COW
{
	public class InventoryBtnView : SolneZa.UIBaseView
	{
		public UIButton InventoryBtn;

		public InventoryBtnView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			InventoryBtn = itemReference.GetItem<UIButton>( "InventoryBtn");
		}
	}
}
