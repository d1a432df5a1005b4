/*
 * Face animation slot in which only the selection frame changes: SetupItem binds the view to
 * itemGO and hides the frame, setSelected shows or hides it, and refreshData sets nothing.
 */
using UnityEngine;
using Winter;

namespace COW {
    public class UIHudFaceAnimDataItem : HudFaceAnimListItemSlotView {
        public GameObject itemGO;

        // custom code
        public ItemData data;
        public string itemName = string.Empty;
        public string iconName = string.Empty;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            this.selectedFrame.enabled = false;
            refreshData();
        }

        public void refreshData() {
            
        }

        public void setSelected(bool toggle) {
            if (toggle) {
                selectedFrame.enabled = true;
            } else {
                selectedFrame.enabled = false;
            }
        }
    }
}
