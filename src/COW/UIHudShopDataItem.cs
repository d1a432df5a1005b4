/*
 * Shop list slot for one item. SetupItem binds the view, hides the selection frame, fills the
 * icon, localized name and buying price from data, and caches the first Animation found under
 * itemGO. setLockStatus compares the item's level with the player's; setSelected shows the frame
 * and plays the cached animation.
 */
using SolneZa;
using UnityEngine;
using Winter;

namespace COW {
    public class UIHudShopDataItem : HudShopListItemSlotView {
        // custom code
        public string itemName = string.Empty;
        public string iconName = string.Empty;
        public GameObject itemGO;
        public ItemDataBase data;
        public bool isFoldAble;
        private Animation ani;

        /// <summary>
        /// data must be set before this call, because refreshData reads it without a null check.
        /// </summary>
        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            this.selectedFrame.enabled = false;
            refreshData();
            ani = itemGO.GetComponentInChildren<Animation>();
        }

        public void refreshData() {

            if (iconName !=string.Empty) {
                itemIcon.spriteName = iconName;
            } else {
                itemIcon.spriteName = "item_default";
            }
            
            nameLabel.text = data.GetLocalizedName();
            priceLabel.text = data.PriceForBuying.ToString();
        }

        public void setLockStatus(int playerLv) {
            // The item is locked only when its level is above the player's: level 5 is unlocked
            // for a level-5 player and locked for a level-4 one.
            bool isLocked = data.Level > playerLv;
            unlockInfoContainer.enabled = isLocked;
            unlockLabel.gameObject.SetActive(isLocked);
            // The unlock text is written in both cases, even while the label is hidden.
            unlockLabel.text = LocManager.instance.DoLoc("UITXT_SHOP_UNLOCK_BYLEVEL_X", data.Level);
        }

        public void setSelected(bool toggle) {
            
            if (toggle) {
                selectedFrame.enabled = true;
                if (ani != null) {
                    // Plays the component's assigned clip, so a cached Animation needs a clip set.
                    ani.Play(ani.clip.name);
                }
            } else {
                selectedFrame.enabled = false;
            }
        }
    }
}
