/*
 * Binds the same widgets as UILoadingView, under the same keys, except dogrunb. OnInit fills these
 * five fields from the holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UIRootLoadingView: UIBaseView 
	{
        public UILabel ProgressText;
        public UIProgressBar ProgressBar;
        /// <summary>
        /// runrunGroup is a plain GameObject, fetched with GetItem&lt;GameObject&gt; rather than a
        /// component type.
        /// </summary>
        public GameObject runrunGroup;
        public UISprite dogrun;
        public UISprite alpacarun;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            ProgressText = uiItemReference.GetItem<UILabel>("ProgressText");
            ProgressBar = uiItemReference.GetItem<UIProgressBar>("ProgressBar");
            runrunGroup = uiItemReference.GetItem<GameObject>("runrunGroup");
            dogrun = uiItemReference.GetItem<UISprite>("dogrun");
            alpacarun = uiItemReference.GetItem<UISprite>("alpacarun");
        }
    }
}
