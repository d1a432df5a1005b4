/*
 * When OnInit runs, fills seven fields from the holder's UIItemReference. These are a UISlider, a
 * name label, an icon sprite, count and remaining-time labels, and two background sprites.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class tipChemReactionInfoView : UIBaseView 
	{
        /// <summary>
        /// This class stores the slider but never sets its value.
        /// </summary>
        public UISlider chemReactionInProgressSlider;
        public UILabel targetItemNameLabel;

        public UISprite targetItemIcon;
        public UILabel chemReactionCountLabel;
        public UILabel remainTimeLabel;

        /// <summary>
        /// chemReactionBgComplete and chemReactionBgNotComplete are two separate sprites, and this
        /// class does not switch between them.
        /// </summary>
        public UISprite chemReactionBgComplete;
        public UISprite chemReactionBgNotComplete;




        protected override void OnInit (Transform holder)
		{
            // Every lookup below uses a key equal to its field name, so renaming a field alone
            // leaves the key unchanged.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            chemReactionInProgressSlider = uiItemReference.GetItem<UISlider>("chemReactionInProgressSlider");
            targetItemNameLabel = uiItemReference.GetItem<UILabel>("targetItemNameLabel");
            targetItemIcon = uiItemReference.GetItem<UISprite>("targetItemIcon");
            chemReactionCountLabel = uiItemReference.GetItem<UILabel>("chemReactionCountLabel");
            remainTimeLabel = uiItemReference.GetItem<UILabel>("remainTimeLabel");
            chemReactionBgComplete = uiItemReference.GetItem<UISprite>("chemReactionBgComplete");
            chemReactionBgNotComplete = uiItemReference.GetItem<UISprite>("chemReactionBgNotComplete");
        }
    }
}
