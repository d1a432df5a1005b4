/*
 * Declares the same seven fields, with the same types and keys, as UILobbyFriendsView. Its OnInit
 * binds them in the same way from the holder's UIItemReference, so changing the widget names in
 * one view leaves the other unchanged.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UILobbySocialFriendsView : UIBaseView 
	{
        public UILabel LabelFriends;
        public UISprite SpriteTabBody;
        public UIScrollView ScrollViewGM;
        public UIPanel ScrollViewPanel;
        public UIGrid GridGM;
        public UIButton BtnGoBack;
        public UIButton BtnAddFriends;



        protected override void OnInit (Transform holder)
		{
            // This reference comes from the holder passed in, so each instance binds only the
            // widgets of its own holder.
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
