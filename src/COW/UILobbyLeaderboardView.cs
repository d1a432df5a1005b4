/*
 * Internal view whose OnInit binds a tab-body sprite, a UIScrollView, a UIPanel and a UIGrid from
 * the holder's UIItemReference, using keys identical to the field names.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UILobbyLeaderboardView : UIBaseView 
	{
        public UISprite SpriteTabBody;
        public UIScrollView ScrollViewGM;
        public UIPanel ScrollViewPanel;
        public UIGrid GridGM;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            SpriteTabBody = uiItemReference.GetItem<UISprite>("SpriteTabBody");
            ScrollViewGM = uiItemReference.GetItem<UIScrollView>("ScrollViewGM");
            // ScrollViewPanel is a separate UIPanel lookup, apart from the UIScrollView above.
            ScrollViewPanel = uiItemReference.GetItem<UIPanel>("ScrollViewPanel");
            GridGM = uiItemReference.GetItem<UIGrid>("GridGM");
        }
    }
}
