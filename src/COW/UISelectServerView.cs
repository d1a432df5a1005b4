/*
 * OnInit binds a button, a UIScrollView and a UILabel keyed simply Label from the holder's
 * UIItemReference into public fields.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UISelectServerView: UIBaseView 
	{

        public UIButton SelectButton;
        public UIScrollView ScrollView;
        public UILabel Label;

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            SelectButton = uiItemReference.GetItem<UIButton>("SelectButton");
            ScrollView = uiItemReference.GetItem<UIScrollView>("ScrollView");
            // The bare key Label has to match the name stored in this holder's reference.
            Label = uiItemReference.GetItem<UILabel>("Label");
        }
    }
}
