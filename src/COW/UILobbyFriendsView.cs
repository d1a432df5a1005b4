/*
 * Internal view, visible only within its assembly. Its OnInit reads the holder's UIItemReference
 * and assigns a title label, a tab-body sprite, a UIScrollView with a UIPanel and UIGrid, and
 * BtnGoBack and BtnAddFriends buttons.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UILobbyFriendsView : UIBaseView 
	{
        public UILabel LabelFriends;
        public UISprite SpriteTabBody;
        /// <summary>
        /// ScrollViewGM, ScrollViewPanel and GridGM are kept as three separate fields, so callers
        /// can reach each of them directly.
        /// </summary>
        public UIScrollView ScrollViewGM;
        public UIPanel ScrollViewPanel;
        public UIGrid GridGM;
        public UIButton BtnGoBack;
        public UIButton BtnAddFriends;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            LabelFriends = uiItemReference.GetItem<UILabel>("LabelFriends");
            SpriteTabBody = uiItemReference.GetItem<UISprite>("SpriteTabBody");
            ScrollViewGM = uiItemReference.GetItem<UIScrollView>("ScrollViewGM");
            ScrollViewPanel = uiItemReference.GetItem<UIPanel>("ScrollViewPanel");
            GridGM = uiItemReference.GetItem<UIGrid>("GridGM");
            BtnGoBack = uiItemReference.GetItem<UIButton>("BtnGoBack");
            BtnAddFriends = uiItemReference.GetItem<UIButton>("BtnAddFriends");
        }
    }
}
