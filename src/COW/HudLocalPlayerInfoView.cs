/*
 * Holds the local player's two charge displays. One is a raise-charge set of two sliders and two
 * sprites; the other is a tool-charge set with a label, two circle sliders and a shine sprite.
 * OnInit fills all ten fields from the holder's UIItemReference by string key.
 */
using SolneZa;
using UnityEngine;
using DG.Tweening;

namespace COW
{
    public class HudLocalPlayerInfoView : UIBaseView
    {
        /// <summary>
        /// Two sliders sit under this panel, and each keeps its own 0 to 1 value, so the background
        /// and enabled portions can differ.
        /// </summary>
        public UIPanel raiseChargeContainer;
        public UISlider raiseChargeBgSlider;
        public UISlider raiseChargeEnableSlider;
        public UISprite raiseChargeSuccess;
        public UISprite raiseChargeTargetWeight;

        public UIPanel toolChargeContainer;
        public UILabel maxChargeLabel;
        /// <summary>
        /// The two circle sliders are separate fields with separate values, so each must be set on
        /// its own.
        /// </summary>
        public UISlider chargeCircleSlider1;
        public UISlider chargeCircleSlider2;
        public UISprite chargeCircleShine;
        
        /// <summary>
        /// Each field is fetched by a key equal to its name, after reading the holder's
        /// UIItemReference once.
        /// </summary>
        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            raiseChargeContainer = itemReference.GetItem<UIPanel>("raiseChargeContainer");
            raiseChargeBgSlider = itemReference.GetItem<UISlider>("raiseChargeBgSlider");
            raiseChargeEnableSlider = itemReference.GetItem<UISlider>("raiseChargeEnableSlider");
            raiseChargeSuccess = itemReference.GetItem<UISprite>("raiseChargeSuccess");
            raiseChargeTargetWeight = itemReference.GetItem<UISprite>("raiseChargeTargetWeight");
            toolChargeContainer = itemReference.GetItem<UIPanel>("toolChargeContainer");
            maxChargeLabel = itemReference.GetItem<UILabel>("maxChargeLabel");
            chargeCircleSlider1 = itemReference.GetItem<UISlider>("chargeCircleSlider1");
            chargeCircleSlider2 = itemReference.GetItem<UISlider>("chargeCircleSlider2");
            chargeCircleShine = itemReference.GetItem<UISprite>("chargeCircleShine");
        }
    }
}
