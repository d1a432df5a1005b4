/*
 * Slot that shows one required item: its icon, an optional "x" amount and an unlock tag, each
 * switched with SetVisible; show and hide do the same for the whole widget.
 */
using SolneZa;
using UnityEngine;

namespace COW {
    public class UITaskItemSlot : UIWidget {
        public UISprite itemIcon;
        public UILabel amountLabel;
        public UISprite unlockItemTag;

        public virtual void init() {
        }

        public void show() {
            this.SetVisible(true);
        }

        public void hide() {
            this.SetVisible(false);
        }

        public void setIcon(string iconName) {
            itemIcon.spriteName = iconName;
        }

        /// <summary>
        ///  count &lt; 1 : hide amount
        /// </summary>
        /// <param name="count"></param>
        public void setAmount(int count) {
            // For example, 3 shows "x3", while 0 or a negative count hides the label and leaves
            // its old text in place.
            if (count <1) {
                amountLabel.SetVisible(false);
            } else {
                amountLabel.SetVisible(true);
                amountLabel.text = "x"+ count;
            }
        }

        public void isUnlockItem(bool tog) {
            unlockItemTag.SetVisible(tog);
        }
    }
}
