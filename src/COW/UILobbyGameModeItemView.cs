/*
 * Binds one item view: OnInit fills eight fields from the holder's UIItemReference. These are a
 * container widget, a button, a background sprite, a lock sprite and four labels.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyGameModeItemView: UIBaseView 
	{
        public UIWidget widgetItemContainer;
        public UIButton ButtonItem;
        public UISprite SpriteItemBg;
        /// <summary>
        /// SpriteLock, LabelLockTitle and LabelUnlockTime are bound like the other fields. This
        /// class sets neither their visibility nor their text.
        /// </summary>
        public UISprite SpriteLock;
        public UILabel LabelBig;
        public UILabel LabelSmall;
        public UILabel LabelLockTitle;
        public UILabel LabelUnlockTime;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            widgetItemContainer = uiItemReference.GetItem<UIWidget>("widgetItemContainer");
            ButtonItem = uiItemReference.GetItem<UIButton>("ButtonItem");
            SpriteItemBg = uiItemReference.GetItem<UISprite>("SpriteItemBg");
            SpriteLock = uiItemReference.GetItem<UISprite>("SpriteLock");
            LabelBig = uiItemReference.GetItem<UILabel>("LabelBig");
            LabelSmall = uiItemReference.GetItem<UILabel>("LabelSmall");
            LabelLockTitle = uiItemReference.GetItem<UILabel>("LabelLockTitle");
            LabelUnlockTime = uiItemReference.GetItem<UILabel>("LabelUnlockTime");
        }
    }
}
