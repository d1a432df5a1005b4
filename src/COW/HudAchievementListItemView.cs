/*
 * Binds the widgets of one achievement list entry (an icon sprite, a name label, an unlock
 * GameObject and a background sprite) by name from the holder's UIItemReference when OnInit runs.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class HudAchievementListItemView : UIBaseView
    {
        public UISprite icon;
        public UILabel LabelName;
        public GameObject bgUnlock;
        public UISprite Bg;
        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            icon = itemReference.GetItem<UISprite>("icon");
            LabelName = itemReference.GetItem<UILabel>("LabelName");
            bgUnlock = itemReference.GetItem<GameObject>("bgUnlock");
            Bg = itemReference.GetItem<UISprite>("Bg");
        }
    }
}
