/*
 * Daily task board row. SetupItem binds the view, clears the selection, and refreshData fills one
 * or two requirement slots from p1Dat and p2Dat, with counts from taskDat, plus the gold and
 * experience rewards. taskDat and p1Dat must be set first; a null p2Dat hides the second slot.
 */
using UnityEngine;
using Winter;

namespace COW {
    public class UIHudTaskDataItem : HudTaskBoardListItemView {
        public ushort idx = 0;
        public SingleDailyTask taskDat;
        public ItemDataBase p1Dat;
        public ItemDataBase p2Dat;
        public GameObject itemGO;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            this.setSelected(false);
            refreshData();
        }

        public void refreshData() {
            isDoneLabel.gameObject.SetActive(false);
            requirementItem0.setIcon(p1Dat.Icon);
            // setAmount hides the count when it is below 1.
            requirementItem0.setAmount(taskDat.P1Count);

            if (p2Dat == null) {
                requirementItem1.hide();
            } else {
                requirementItem1.show();
                requirementItem1.setIcon(p2Dat.Icon);
                requirementItem1.setAmount(taskDat.P2Count);
            }

            requirementItem0.isUnlockItem(false);
            requirementItem1.isUnlockItem(false);

            bonusGoldLabel.text = taskDat.RewardGold.ToString();
            bonusExpLabel.text = taskDat.RewardExp.ToString();
        }

        public void setSelected(bool tog) {
            selectedFrame.gameObject.SetActive(tog);
        }
    }
}
