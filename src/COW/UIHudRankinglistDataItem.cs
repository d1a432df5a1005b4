/*
 * Ranking list row. SetupItem binds the view to itemGO, fills the rank, name, farm level and a
 * male or female head, and hides the add-friend button for friends. It then forwards button clicks
 * to the public OnAddFriend and OnVisit delegate lists, so whoever owns the row decides what a
 * click does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace COW {
    public class UIHudRankinglistDataItem : HudRankingListItemView {
        public GameObject itemGO;

        // custom code
        public ulong accountID = 0;
        public string userName = string.Empty;
        public bool isMale = true;
        public int popularity = 0;
        public uint rank = 9999;
        public uint farmLevel = 1;
        public uint playerLevel = 1;
        public bool isMyFriend = false;

        public List<EventDelegate> OnAddFriend = new List<EventDelegate>();
        public List<EventDelegate> OnVisit = new List<EventDelegate>();


        /// <summary>
        /// The fields must be filled before this call, since refreshData reads them here. The
        /// delegate lists are read only at click time, so delegates added after setup still run.
        /// </summary>
        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            refreshData();

            EventDelegate.Add(AddFriendButton.onClick, OnAddFriendBtnClick);
            EventDelegate.Add(visitButton.onClick, OnVisitUserBtnClick);
        }

        public void refreshData() {
            rankLabel.text = rank.ToString();
            fakeHeadM.gameObject.SetActive(isMale);
            fakeHeadF.gameObject.SetActive(!isMale);
            LabelName.text = userName;
            farmLevelLabel.text = farmLevel.ToString();
            AddFriendButton.gameObject.SetActive(!isMyFriend);
        }

        public void toggleVisitEnabled(bool tog) {
            visitButton.gameObject.SetActive(tog);
        }


        private void OnAddFriendBtnClick() {
            EventDelegate.Execute(OnAddFriend);
        }

        private void OnVisitUserBtnClick() {
            
            EventDelegate.Execute(OnVisit);
        }
    }
}
