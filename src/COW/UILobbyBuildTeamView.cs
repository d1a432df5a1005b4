/*
 * When OnInit runs, fetches eleven widgets from the holder's UIItemReference and stores them in
 * public fields. These are a UIPanel, a title label, three UIWidget members, a tab-body sprite, a
 * scroll view with its own UIPanel and UIGrid, and two buttons.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyBuildTeamView : UIBaseView
    {
        public UIPanel widgetItem;
        public UILabel LabelBuildTeam;
        /// <summary>
        /// SpriteMember1 to SpriteMember3 are declared as UIWidget, not UISprite, and are fetched
        /// with GetItem&lt;UIWidget&gt; to match.
        /// </summary>
        public UIWidget SpriteMember1;
        public UIWidget SpriteMember2;
        public UIWidget SpriteMember3;
        public UISprite SpriteTabBody;
        public UIPanel ScrollViewPanel;
        public UIScrollView ScrollViewGM;
        public UIGrid GridGM;
        public UIButton BtnGoBack;
        public UIButton BtnReady;

        protected override void OnInit(Transform holder)
        {
            // The type argument given to each GetItem call sets the type of the returned value.
            // Changing a field's declared type therefore also means changing the argument in its
            // matching call.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            widgetItem = uiItemReference.GetItem<UIPanel>("widgetItem");
            LabelBuildTeam = uiItemReference.GetItem<UILabel>("LabelBuildTeam");
            SpriteMember1 = uiItemReference.GetItem<UIWidget>("SpriteMember1");
            SpriteMember2 = uiItemReference.GetItem<UIWidget>("SpriteMember2");
            SpriteMember3 = uiItemReference.GetItem<UIWidget>("SpriteMember3");
            SpriteTabBody = uiItemReference.GetItem<UISprite>("SpriteTabBody");
            ScrollViewPanel = uiItemReference.GetItem<UIPanel>("ScrollViewPanel");
            ScrollViewGM = uiItemReference.GetItem<UIScrollView>("ScrollViewGM");
            GridGM = uiItemReference.GetItem<UIGrid>("GridGM");
            BtnGoBack = uiItemReference.GetItem<UIButton>("BtnGoBack");
            BtnReady = uiItemReference.GetItem<UIButton>("BtnReady");
        }
    }
}
