/*
 * Cave elevator list entry: SetupItem binds the view to itemGO, turns off the selection background
 * and shows itemName; setSelected then switches that background on or off.
 */
using UnityEngine;

namespace COW {
    public class UIHudCaveElevatorDataItem : HudCaveElevatorListItemView {
        public GameObject itemGO;

        // custom code
        public string itemName = string.Empty;
        public uint level = 1;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            this.BgSelected.enabled = false;

            refreshData();
        }

        public void refreshData() {
            LabelName.text = itemName;
        }

        public void setSelected(bool toggle) {
            if (toggle) {
                BgSelected.enabled = true;
            } else {
                BgSelected.enabled = false;
            }
        }
    }
}
