/*
 * OnInit binds a UIWidget, a background sprite, a description label and an exclamation sprite from
 * the holder's UIItemReference, each under a key equal to its field name.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UIViewContentRefreshHelperView: UIBaseView 
	{

		public UIWidget ItemWidget;
        public UISprite SpriteIndicatorBG;
        public UILabel LabelDesc;
		public UISprite SpriteExclamation;
		protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            ItemWidget = uiItemReference.GetItem<UIWidget>("ItemWidget");
            SpriteIndicatorBG = uiItemReference.GetItem<UISprite>("SpriteIndicatorBG");
            LabelDesc = uiItemReference.GetItem<UILabel>("LabelDesc");
			SpriteExclamation = uiItemReference.GetItem<UISprite>("SpriteExclamation");
		}
	}
}
