/*
 * Binds an info panel's widgets (a UIPanel group, title and body labels, and previous, next and
 * close buttons) by name from the holder's UIItemReference component when OnInit runs.
 */
using UnityEngine;

using SolneZa;

namespace COW
{
    public class HudAnnouncementView : UIBaseView
    {
        public UIPanel tutrialInfoGroup;
        public UILabel titleLabel;
        public UILabel infoLabel;

        public UIButton BtnPrev;
        public UIButton BtnNext;
        public UIButton BtnClose;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();
            // The key keeps the field's spelling, so it must match the registered name letter for
            // letter.
            tutrialInfoGroup = itemReference.GetItem<UIPanel>("tutrialInfoGroup");
            titleLabel = itemReference.GetItem<UILabel>("titleLabel");
            infoLabel = itemReference.GetItem<UILabel>("infoLabel");

            BtnPrev = itemReference.GetItem<UIButton>("BtnPrev");
            BtnNext = itemReference.GetItem<UIButton>("BtnNext");
            BtnClose = itemReference.GetItem<UIButton>("BtnClose");
        }
    }
}
