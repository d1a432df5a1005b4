/*
 * Binds the out-of-screen portrait's container widget, frame sprite, mask panel and portrait
 * sprite by key from the holder's UIItemReference in OnInit.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudOutOfScreenPortraitView : UIBaseView
    {
        public UIWidget Container;

        public UISprite SpriteFrame;

        /// <summary>
        /// PanelMask is typed as UIPanel, so it has its own NGUI depth and clipping settings,
        /// separate from the widgets around it.
        /// </summary>
        public UIPanel PanelMask;

        public UISprite SpritePortrait;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            Container = itemReference.GetItem<UIWidget>("Container");
            SpriteFrame = itemReference.GetItem<UISprite>("SpriteFrame");
            PanelMask = itemReference.GetItem<UIPanel>("PanelMask");
            SpritePortrait = itemReference.GetItem<UISprite>("SpritePortrait");
        }
    }
}
