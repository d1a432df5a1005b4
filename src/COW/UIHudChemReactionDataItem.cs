/*
 * Reaction list entry. SetupItem binds the view to itemGO, starts with the enabled background on
 * and the selection off, then shows itemName. When crData is set, it also shows the icon and turns
 * on BgDisable whenever ChemReactionManager reports the reaction not ready, checked with argument
 * 1.
 */
using UnityEngine;
using Winter;

namespace COW {
    public class UIHudChemReactionDataItem : HudChemReactionListItemView {
        public GameObject itemGO;
        // custom code
        public string itemName = string.Empty;
        public ChemReactionData crData;
        public string iconSpr;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            BgEnable.enabled = true;
            BgDisable.enabled = false;
            this.BgSelected.enabled = false;

            refreshData();
        }

        public void refreshData() {
            LabelName.text = itemName;
            if (crData != null) {
                icon.spriteName = iconSpr;
                bool canReaction = ChemReactionManager.Instance.IsReactionReady(crData, 1);
                BgDisable.enabled = !canReaction;
            }
        }
    }
}
