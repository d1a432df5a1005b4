/*
 * Looks up the jump button and its caption label, keyed BtnJump and BtnName, from the holder's
 * UIItemReference.
 */
using UnityEngine;
namespace COW
{
	class UIHudJumpView : SolneZa.UIBaseView
	{
		public UIButton BtnJump;
		public UILabel BtnName;

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			BtnJump = itemReference.GetItem<UIButton>( "BtnJump");
			BtnName = itemReference.GetItem<UILabel>( "BtnName");
		}
	}
}
