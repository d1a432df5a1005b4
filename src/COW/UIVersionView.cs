/*
 * Internal view whose OnInit binds one UILabel, keyed VersionInfo, from the holder's
 * UIItemReference; this class never sets its text.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UIVersionView: UIBaseView 
	{

        public UILabel VersionInfo;

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            VersionInfo = uiItemReference.GetItem<UILabel>("VersionInfo");
        }
    }
}
