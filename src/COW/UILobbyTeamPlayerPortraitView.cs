/*
 * Binds one player slot: OnInit fills nine fields from the holder's UIItemReference. They cover an
 * empty-slot sprite, a portrait held both as a sprite and as a UITexture with a mask object, a
 * delete button, a level medal sprite and label, and a name label.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyTeamPlayerPortraitView: UIBaseView 
	{
        /// <summary>
        /// itemWidget is declared as a UISprite and fetched with GetItem&lt;UISprite&gt;.
        /// </summary>
        public UISprite itemWidget;
        public UISprite SpriteEmptySlot;
        public UISprite SpritePortraitImg;
        /// <summary>
        /// TexturePortraitMask is bound as a bare GameObject rather than a component.
        /// </summary>
        public GameObject TexturePortraitMask;
        public UITexture TexturePortrait;
        public UIButton BtnDelete;
        public UISprite SpriteLevelMedal;
        public UILabel LabelLevelMedal;
        public UILabel LabelName;

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            itemWidget = uiItemReference.GetItem<UISprite>("itemWidget");
            SpriteEmptySlot = uiItemReference.GetItem<UISprite>("SpriteEmptySlot");
            SpritePortraitImg = uiItemReference.GetItem<UISprite>("SpritePortraitImg");
            TexturePortraitMask = uiItemReference.GetItem<GameObject>("TexturePortraitMask");
            TexturePortrait = uiItemReference.GetItem<UITexture>("TexturePortrait");
            BtnDelete = uiItemReference.GetItem<UIButton>("BtnDelete");
            SpriteLevelMedal = uiItemReference.GetItem<UISprite>("SpriteLevelMedal");
            LabelLevelMedal = uiItemReference.GetItem<UILabel>("LabelLevelMedal");
            LabelName = uiItemReference.GetItem<UILabel>("LabelName");
        }
    }
}
