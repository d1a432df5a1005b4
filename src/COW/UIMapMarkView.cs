/*
 * Internal view whose OnInit binds its single button, BtnMark, from the holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UIMapMarkView: UIBaseView 
	{

        public UIButton BtnMark;

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            BtnMark = uiItemReference.GetItem<UIButton>("BtnMark");
        }
    }
}
