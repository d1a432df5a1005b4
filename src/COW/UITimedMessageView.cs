/*
 * OnInit binds a UIPanel keyed Content and a UILabel keyed LabelDesc from the holder's
 * UIItemReference into public fields.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UITimedMessageView: UIBaseView 
	{
        public UIPanel Content;
        public UILabel LabelDesc;
        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            Content = uiItemReference.GetItem<UIPanel>("Content");
            LabelDesc = uiItemReference.GetItem<UILabel>("LabelDesc");
        }
    }
}
