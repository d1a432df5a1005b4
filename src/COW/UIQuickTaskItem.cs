/*
 * Quick task entry with a done check mark and parallel lists of containers, labels and icons,
 * where index i in each list belongs to the same item. setItemCount shows the first count
 * containers and hides the rest; setItemDat fills in one item's icon and progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace COW {
    public class UIQuickTaskItem : MonoBehaviour {
        public UISprite checkedIcon;
        public List<GameObject> itemContainers;
        public List<UILabel> itemLabels;
        public List<UISprite> itemIcons;
        int _itemCount = 0;

        public virtual void init() {
        }

        public void setEnable(bool tog) {
            gameObject.SetActive(tog);
        }

        public void setItemCount(int count) {
            _itemCount = count;
            for (int i = 0; i < itemContainers.Count; i++) {
                // With 3 containers and a count of 2, containers 0 and 1 are shown and container 2
                // is hidden; a count above the list size shows them all.
                bool toDisplay = i < count;
                itemContainers[i].SetActive(toDisplay);
            }
        }

        public void isDone(bool tog) {
            checkedIcon.gameObject.SetActive(tog);
        }

        public void setItemDat(int idx, string iconName, int totalAmount, uint currentAmount) {
            itemIcons[idx].spriteName = iconName;
            // Shows current over total; for example, 3 and 10 give "3/10". idx must lie within
            // both itemIcons and itemLabels.
            itemLabels[idx].text = currentAmount.ToString() + "/"+ totalAmount;
        }
    }
}
