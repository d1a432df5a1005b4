using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Fields for one ranking list entry: add-friend and visit buttons, a farm level label, two
    /// head sprites, name and rank labels, and two background sprites. OnInit fetches each by key
    /// from the holder's UIItemReference.
    /// </summary>
    public class HudRankingListItemView : UIBaseView
    {
        public UIButton AddFriendButton;
        public UIButton visitButton;

        public UILabel farmLevelLabel;

        /// <summary>
        /// fakeHeadM and fakeHeadF are two separate sprites, bound independently.
        /// </summary>
        public UISprite fakeHeadM;
        public UISprite fakeHeadF;

        public UILabel LabelName;
        public UILabel rankLabel;

        /// <summary>
        /// BgEnable and BgSelected are two sprites rather than one sprite with swapped names.
        /// </summary>
        public UISprite BgEnable;
        public UISprite BgSelected;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            AddFriendButton = itemReference.GetItem<UIButton>("AddFriendButton");
            visitButton = itemReference.GetItem<UIButton>("visitButton");
            farmLevelLabel = itemReference.GetItem<UILabel>("farmLevelLabel");
            fakeHeadM = itemReference.GetItem<UISprite>("fakeHeadM");
            fakeHeadF = itemReference.GetItem<UISprite>("fakeHeadF");
            LabelName = itemReference.GetItem<UILabel>("LabelName");
            rankLabel = itemReference.GetItem<UILabel>("rankLabel");
            BgEnable = itemReference.GetItem<UISprite>("BgEnable");
            BgSelected = itemReference.GetItem<UISprite>("BgSelected");
        }
    }
}
