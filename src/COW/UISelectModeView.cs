/*
 * Binds the same four widgets, under the same keys, as UISelectHeroView. It adds a UIInput and a
 * UILabel keyed RoomIDInput and RoomIDLabel, all filled in OnInit from the holder's
 * UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UISelectModeView: UIBaseView 
	{

        public UIButton SelectButton;
        public UIScrollView ScrollView;
        public UILabel LabelPrefab;
        public UIGrid Grid;
        /// <summary>
        /// RoomIDInput and RoomIDLabel use the same keys as fields in UILobbyDevHelperView, but
        /// each view looks them up in its own holder's reference.
        /// </summary>
        public UIInput RoomIDInput;
        public UILabel RoomIDLabel;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            SelectButton = uiItemReference.GetItem<UIButton>("SelectButton");
            ScrollView = uiItemReference.GetItem<UIScrollView>("ScrollView");
            LabelPrefab = uiItemReference.GetItem<UILabel>("LabelPrefab");
            Grid = uiItemReference.GetItem<UIGrid>("Grid");
            RoomIDInput = uiItemReference.GetItem<UIInput>("RoomIDInput");
            RoomIDLabel = uiItemReference.GetItem<UILabel>("RoomIDLabel");
        }
    }
}
