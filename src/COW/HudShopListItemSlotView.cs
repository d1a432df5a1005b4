/*
 * Binds one shop list slot's fields: icon, selected frame, price and name labels, and an unlock
 * panel with its label. OnInit fetches them by key from the holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudShopListItemSlotView : UIBaseView
    {
        public UISprite itemIcon;

        public UISprite selectedFrame;

        public UILabel priceLabel;

        public UILabel nameLabel;

        /// <summary>
        /// Unlock info sits on its own UIPanel with its own label, apart from the price and name
        /// labels.
        /// </summary>
        public UIPanel unlockInfoContainer;

        public UILabel unlockLabel;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            itemIcon = itemReference.GetItem<UISprite>("itemIcon");
            selectedFrame = itemReference.GetItem<UISprite>("selectedFrame");
            priceLabel = itemReference.GetItem<UILabel>("priceLabel");
            nameLabel = itemReference.GetItem<UILabel>("nameLabel");
            unlockInfoContainer = itemReference.GetItem<UIPanel>("unlockInfoContainer");
            unlockLabel = itemReference.GetItem<UILabel>("unlockLabel");
        }
    }
}
