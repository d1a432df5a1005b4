/*
 * Binds one row-style item view: OnInit fills fourteen public fields from the holder's
 * UIItemReference. They cover the item widget, two portrait sprites, a level label, a body
 * container, nickname, platform and status labels, a background sprite and five buttons.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyFriendsItemView: UIBaseView 
	{
        public UIWidget itemWidget;
        /// <summary>
        /// SpritePortrait and SpritePortraitImg are two distinct UISprite lookups under different
        /// keys.
        /// </summary>
        public UISprite SpritePortrait;
        public UISprite SpritePortraitImg;
        public UILabel LabelLevelMedal;
        public UIWidget ItemBodyContainer;
        public UILabel LabelNickName;
        public UILabel LabelPlatformName;
        public UIButton BtnDelete;
        public UILabel LabeStatus;
        /// <summary>
        /// BtnDecline, BtnAccept, BtnAdd and BtnInvite are bound on every item alongside BtnDelete.
        /// This class does not decide which of them show; that is left to the code using the view.
        /// </summary>
        public UIButton BtnDecline;
        public UIButton BtnAccept;
        public UIButton BtnAdd;
        public UIButton BtnInvite;
        public UISprite SpriteBG;



        protected override void OnInit (Transform holder)
		{
            // A single reference serves all fourteen lookups, each using a key equal to its field
            // name.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            itemWidget = uiItemReference.GetItem<UIWidget>("itemWidget");
            SpritePortrait = uiItemReference.GetItem<UISprite>("SpritePortrait");
            SpritePortraitImg = uiItemReference.GetItem<UISprite>("SpritePortraitImg");
            LabelLevelMedal = uiItemReference.GetItem<UILabel>("LabelLevelMedal");
            ItemBodyContainer = uiItemReference.GetItem<UIWidget>("ItemBodyContainer");
            LabelNickName = uiItemReference.GetItem<UILabel>("LabelNickName");
            LabelPlatformName = uiItemReference.GetItem<UILabel>("LabelPlatformName");
            BtnDelete = uiItemReference.GetItem<UIButton>("BtnDelete");
            LabeStatus = uiItemReference.GetItem<UILabel>("LabeStatus");
            BtnDecline = uiItemReference.GetItem<UIButton>("BtnDecline");
            BtnAccept = uiItemReference.GetItem<UIButton>("BtnAccept");
            BtnAdd = uiItemReference.GetItem<UIButton>("BtnAdd");
            BtnInvite = uiItemReference.GetItem<UIButton>("BtnInvite");
            SpriteBG = uiItemReference.GetItem<UISprite>("SpriteBG");
        }
    }
}
