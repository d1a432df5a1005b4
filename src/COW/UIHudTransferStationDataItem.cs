/*
 * Transfer station list entry: SetupItem binds the view to itemGO, turns off both the selected and
 * the disabled backgrounds and shows itemName; setSelected then switches the selected background.
 */
using UnityEngine;

namespace COW {
    public class UIHudTransferStationDataItem : HudTransferStationListItemView {
        public message.AccountInfo accountDat;
        public GameObject itemGO;

        // custom code
        public string itemName = string.Empty;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);

            this.BgSelected.enabled = false;
            this.BgDisable.enabled = false;

            refreshData();
        }

        public void refreshData() {
            LabelName.text = itemName;
        }

        public void setSelected(bool toggle) {
            if (toggle) {
                this.BgSelected.enabled = true;
            } else {
                this.BgSelected.enabled = false;
            }
        }
    }
}
