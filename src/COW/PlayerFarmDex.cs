using System.Collections.Generic;

namespace COW
{
    /// <summary>
    /// The items and animals a player has ever had (the achievement book). Items got in offline
    /// play, and those loaded from the offline save, form the list the save writes back.
    /// </summary>
    public class PlayerFarmDex
    {
        protected HashSet<ushort> mItems = new HashSet<ushort>();
        protected HashSet<ushort> mAnimals = new HashSet<ushort>();
        protected List<ushort> mOfflineNewItems = new List<ushort>();

        public bool ContainItem(ushort itemID)
        {
            return mItems.Contains(itemID);
        }

        public void AddItem(ushort itemID)
        {
            if (mItems.Add(itemID))
            {
                mOfflineNewItems.Add(itemID);
            }
        }

        public bool ContainAnimal(ushort interactID)
        {
            return mAnimals.Contains(interactID);
        }

        public void AddAnimal(ushort interactID)
        {
            mAnimals.Add(interactID);
        }

        public List<ushort> GetOfflineNewItemList()
        {
            return mOfflineNewItems;
        }

        public void LoadItemList(ushort[] itemIDs)
        {
            if (itemIDs == null)
            {
                return;
            }
            foreach (ushort id in itemIDs)
            {
                AddItem(id);
            }
        }

        public void LoadAnimalList(ushort[] animalIDs)
        {
            if (animalIDs == null)
            {
                return;
            }
            foreach (ushort id in animalIDs)
            {
                AddAnimal(id);
            }
        }
    }
}
