/*
 * Achievement list entry. SetupItem binds the view to itemGO and calls refreshData, which shows
 * itemName and, only when itemDB is set, switches between a locked look (default icon, localized
 * locked text, one colour) and an unlocked look (iconSpr, itemName, another colour).
 */
using UnityEngine;

namespace COW {
    public class UIHudAchievementDataItem : HudAchievementListItemView {
        // custom code
        public string itemName = string.Empty;
        public GameObject itemGO;
        public Winter.ItemDataBase itemDB;
        public bool isLocked = false;
        public string iconSpr;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            refreshData();
        }

        public void refreshData() {

            LabelName.text = itemName;
            // Without itemDB only the label text is set; isLocked and the icon are not applied.
            if (itemDB != null) {
                if (isLocked) {
                    bgUnlock.SetActive(false);
                    icon.spriteName = "item_default";
                    LabelName.text = SolneZa.LocManager.instance.DoLoc("UITXT_ACHIEVEMENT_LOCKED");
                    LabelName.color = new Color(0.72f, 0.55f, 0.33f);
                } else {
                    bgUnlock.SetActive(true);
                    icon.spriteName = iconSpr;
                    LabelName.text = itemName;
                    LabelName.color = new Color(0.91f, 0.51f, 0.02f);
                }
            }
        }
    }
}
