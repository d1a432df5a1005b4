/*
 * Fetches an item icon sprite and an item action button from the holder's UIItemReference when
 * OnInit runs.
 */
using UnityEngine;

namespace COW
{
	class UIHudItemView : SolneZa.UIBaseView
	{
		public UISprite SpriteItemIcon;
		public UIButton BtnItemAction;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			SpriteItemIcon = itemReference.GetItem<UISprite>( "SpriteItemIcon");
			BtnItemAction = itemReference.GetItem<UIButton>( "BtnItemAction");
		}
	}
}
