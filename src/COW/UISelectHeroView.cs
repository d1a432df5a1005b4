/*
 * Internal view whose OnInit binds a button, a UIScrollView, a UILabel keyed LabelPrefab and a
 * UIGrid from the holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UISelectHeroView: UIBaseView 
	{

        public UIButton SelectButton;
        public UIScrollView ScrollView;
        /// <summary>
        /// LabelPrefab is bound like any other field; this class does not place it in Grid.
        /// </summary>
        public UILabel LabelPrefab;
        public UIGrid Grid;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            SelectButton = uiItemReference.GetItem<UIButton>("SelectButton");
            ScrollView = uiItemReference.GetItem<UIScrollView>("ScrollView");
            LabelPrefab = uiItemReference.GetItem<UILabel>("LabelPrefab");
            Grid = uiItemReference.GetItem<UIGrid>("Grid");
        }
    }
}
