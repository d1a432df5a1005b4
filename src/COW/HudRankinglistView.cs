/*
 * Binds the ranking list window's close button, list group, scroll bar, scroll view, grid and
 * own-rank label by key from the UIItemReference on the holder passed to OnInit.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudRankinglistView : UIBaseView
    {
        public UIButton closeButton;
        public GameObject listGroup;
        /// <summary>
        /// The scroll bar is requested as a UISlider, with a 0 to 1 value, rather than as an NGUI
        /// UIScrollBar.
        /// </summary>
        public UISlider ItemListScrollBar;
        public UIScrollView dataListView;
        /// <summary>
        /// dataListGrid is bound on its own, separately from dataListView.
        /// </summary>
        public UIGrid dataListGrid;
        public UILabel MyRankLabel;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            closeButton = itemReference.GetItem<UIButton>("closeButton");
            listGroup = itemReference.GetItem<GameObject>("listGroup");
            ItemListScrollBar = itemReference.GetItem<UISlider>("ItemListScrollBar");
            dataListView = itemReference.GetItem<UIScrollView>("dataListView");
            dataListGrid = itemReference.GetItem<UIGrid>("dataListGrid");
            MyRankLabel = itemReference.GetItem<UILabel>("MyRankLabel");
        }
    }
}
