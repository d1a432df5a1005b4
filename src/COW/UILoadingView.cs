/*
 * Looks up the widgets of a loading screen when OnInit runs. It reads the holder's UIItemReference
 * once and fills each public field by passing GetItem the field's own type and a name string: a
 * progress label, a UIProgressBar, the runrunGroup object and three sprites.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILoadingView: UIBaseView 
	{
        public UILabel ProgressText;
        public UIProgressBar ProgressBar;
        public GameObject runrunGroup;
        public UISprite dogrun;
        public UISprite alpacarun;
        public UISprite dogrunb;



        protected override void OnInit (Transform holder)
		{
            // Each string passed to GetItem is a key separate from the field name, so renaming a
            // field leaves its lookup unchanged.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            ProgressText = uiItemReference.GetItem<UILabel>("ProgressText");
            ProgressBar = uiItemReference.GetItem<UIProgressBar>("ProgressBar");
            runrunGroup = uiItemReference.GetItem<GameObject>("runrunGroup");
            dogrun = uiItemReference.GetItem<UISprite>("dogrun");
            alpacarun = uiItemReference.GetItem<UISprite>("alpacarun");
            dogrunb = uiItemReference.GetItem<UISprite>("dogrunb");
        }
    }
}
