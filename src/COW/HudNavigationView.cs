/*
 * Binds the navigation view's panel, info label and close button by key from the UIItemReference
 * on the holder passed to OnInit.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudNavigationView : UIBaseView
    {
        public UIPanel tutrialInfoGroup;
        public UILabel infoLabel;
        public UIButton BtnClose;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            tutrialInfoGroup = itemReference.GetItem<UIPanel>("tutrialInfoGroup");
            infoLabel = itemReference.GetItem<UILabel>("infoLabel");
            BtnClose = itemReference.GetItem<UIButton>("BtnClose");
        }
    }
}
