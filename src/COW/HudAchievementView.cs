/*
 * Holds the widgets of an achievement screen: a close button, a list group, a scroll view and
 * grid, a category toggle group and a count label. OnInit fills each one by name from the holder's
 * UIItemReference component.
 */
using UnityEngine;
using TsiU;
using SolneZa;

namespace COW
{
    public class HudAchievementView : UIBaseView
    {
        public UIButton closeButton;
        public GameObject listGroup;

        //region Achievement list
        public UIScrollView     dataListView;
        public UIGrid           dataListGrid;

        public UIAchievementCategoryChoosen toggleBtnGroup;
        public UILabel          countLabel;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            closeButton   = itemReference.GetItem<UIButton>("closeButton");
            listGroup = itemReference.GetItem<GameObject>("listGroup");

            dataListView = itemReference.GetItem<UIScrollView>("dataListView");
            // The grid is looked up on its own, and nothing here links it to dataListView.
            dataListGrid = itemReference.GetItem<UIGrid>("dataListGrid");

            toggleBtnGroup = itemReference.GetItem<UIAchievementCategoryChoosen>("toggleBtnGroup");

            countLabel = itemReference.GetItem<UILabel>("countLabel");
        }
    }
}
