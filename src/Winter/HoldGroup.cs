/*
 * Manages the stack of visual objects a player carries and keeps it in step with what is held. A
 * caller first runs Init with the owning player, then calls either Hold with a single HoldEntity,
 * which is recorded with mItemID -1, or Hold with an ItemEntity, which spawns resource instances
 * for each stack level. HoldList and the per-level counts in mOldCountList must change together,
 * because list positions are derived from those counts. OnUpdate measures the owner's speed and
 * passes each frame on to every held entity. The query methods use mItemID and mHoldBuilding to
 * tell what kind of thing is carried.
 */
using UnityEngine;
using System.Collections.Generic;
using COW;
using SolneZa;
using TsiU;

namespace Winter
{
    //角色手持段
    public class HoldGroup : Entity
    {
        /// <summary>
        /// -1 means no item. It also stays -1 while a directly held entity is carried, which is how
        /// IsHoldingSpecial tells the two cases apart.
        /// </summary>
        protected int mItemID = -1;

        //max amount of holding entity
        public float HoldStartHeight = 1.7f;
        public int MaxEntityCount = 5;

        //list of actuall entity (with mesh)
        public List<HoldEntity> HoldList = new List<HoldEntity>();
        public int ItemID
        {
            get
            {
                return mItemID;
            }
        }

        protected COW.Player mOwner;
        /// <summary>
        /// Count of spawned entities for each stack level 0..2. HoldList is ordered with the level
        /// 2 block first, then level 1, then level 0, so summing these counts from level 2 down to
        /// a level gives the end position of that level's block.
        /// </summary>
        protected int[] mOldCountList = new int[3];

        //offset attribute
        protected Vector3 mOwnerOldPos = Vector3.zero;
        public float MoveOffsetSpeed = 4f;
        public float MoveMaxOffset = 1f;

        //shake attribute
        public int ShakeFreq = 30;
        public float ShakeDist = 30f;

        protected bool mHoldBuilding = false;

        /// <summary>
        /// Set only for non-tool furniture items whose interact data is found; Clear resets it to
        /// Invalid.
        /// </summary>
        protected COW.EBoxElementLayer mHoldingLayer = COW.EBoxElementLayer.Invalid;

        public COW.EBoxElementLayer HoldingLayer
        {
            get
            {
                return mHoldingLayer;
            }
        }
        //satus
        public bool IsHolding
        {
            get
            {
                return HoldList.Count > 0;
            }
        }

        /// <summary>
        /// True for an entity held through Hold(HoldEntity), since that path leaves mItemID at -1
        /// while HoldList is non-empty.
        /// </summary>
        public bool IsHoldingSpecial()
        {
            return IsHolding && mItemID == -1;
        }


        //speed measurement
        protected float mOwnerSpeedSqr;
        /// <summary>
        /// Squared owner speed in units per second. It is refreshed only while something is held,
        /// so it keeps its last value after the hands empty.
        /// </summary>
        public float OwnerSpeedSqr
        {
            get
            {
                return mOwnerSpeedSqr;
            }
        }

        /// <summary>
        /// Must run before any Hold or update, because Clear, Hold and OnUpdate all read mOwner.
        /// Seeding mOwnerOldPos keeps the first speed measurement from spanning from the origin.
        /// </summary>
        public void Init(COW.Player owner)
        {
            this.mOwner = owner;
            mOwnerOldPos = mOwner.Position;
            NeedUpdate = true;
        }

        public void Destroy()
        {
            Clear();
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Item-spawned objects belong to this group and are destroyed. A directly held entity
        /// (mItemID -1) is only Reset, so it stays in the world. The hold animation is switched off
        /// only if something was held, but item, building and layer state are reset on every call.
        /// </summary>
        public void Clear()
        {
            if (HoldList.Count > 0)
            {
                for (int i = 0; i < HoldList.Count; ++i)
                {
                    if (HoldList[i] != null)
                    {
                        if (mItemID != -1)
                        {
                            GameObject.Destroy(HoldList[i].gameObject);
                        }
                        else
                        {
                            HoldList[i].Reset();
                        }
                        HoldList[i] = null;
                    }
                }
                HoldList.Clear();

                for (int i = 0; i < mOldCountList.Length; ++i)
                {
                    mOldCountList[i] = 0;
                }

                mOwner.SetHoldAnim(false);
            }

            mItemID = -1;
            mHoldBuilding = false;
            mHoldingLayer = COW.EBoxElementLayer.Invalid;
        }

        /// <summary>
        /// Replaces whatever was held with one existing entity at index 0, level 0. The per-level
        /// counts stay zero while it is held.
        /// </summary>
        public void Hold(HoldEntity holdEntity)
        {
            Clear();

            AddOneHoldEntity(holdEntity);

            mOwner.SetHoldAnim(HoldList.Count > 0);

            // A held Building is recorded so that IsHoldingBuilding and GetInteractID read the
            // building's content instead of an animal.
            var bulding = holdEntity.GetComponent<Building>();
            if (bulding != null)
            {
                mHoldBuilding = true;
            }
        }

        /// <summary>
        /// Items whose first hold count is 1 show one entity per unit; all others go to HoldSpecial
        /// for level-based stacking. Items without hold IDs or counts return early and leave the
        /// current hold unchanged.
        /// </summary>
        public void Hold(ItemEntity item)
        {
            var data = item.GetData();
            var itemCount = (int)item.GetCount(0);

            //holding entity relative to content prefab
            if (data.HoldIDs == null || data.HoldCounts == null || data.HoldCounts.Length <= 0 || data.HoldIDs.Length <= 0)
            {
                return;
            }

            if (data.HoldCounts[0] == 1)
            {
                Clear();

                if (data.ID != mItemID)
                {
                    mItemID = (int)data.ID;

                    // Only non-tool furniture gets a holding layer, taken from the interact data
                    // of its spawn ID.
                    if (!ItemBase.IsToolID(mItemID) && data.ItemType == EItemType.EItem_Furniture)
                    {
                        ushort fruniturInteractID = data.SpawnID;
                        InteractEntityData iData = InteractEntityManager.Instance().GetData(fruniturInteractID);
                        if (iData != null)
                            mHoldingLayer = iData.layer;
                    }
                }

                var levels = item.LevelList;
                var counts = item.CountList;

                // Walks the item's level groups from last to first and adds one level-0 instance
                // of HoldIDs[0] per unit, scaled by that level's spawn scale. For example, counts
                // {3,2} give five entities, and the two from the last group are added first. Only
                // level 0 grows here, so each new entity is appended at the end.
                for (int isrc = levels.Count - 1; isrc >= 0; isrc--)
                {
                    int count = (int)counts[isrc];
                    float scale = data.GetSpawnScale(levels[isrc]);
                    for (int i = 0; i < count; ++i)
                    {
                        //单一种类道具显示所有道具构成！
                        AddOneLevelEntity(0, data.HoldIDs[0], scale);
                    }
                }
            }
            else
            {
                HoldSpecial(item);
            }

            mOwner.SetHoldAnim(HoldList.Count > 0);
        }

        /// <summary>
        /// Turns an item count into a mix of up to three stack sizes, largest first, capped at
        /// MaxEntityCount objects in total. It adds or removes only the difference from what is
        /// already shown. A new item ID clears first; the same ID keeps the existing objects.
        /// </summary>
        protected void HoldSpecial(ItemEntity item)
        {
            var data = item.GetData();
            var itemCount = (int)item.GetCount(0);

            if (data.HoldIDs == null || data.HoldCounts == null)
            {
                Clear();
                return;
            }

            //鞭子 等特殊工具
            if (data.ID != mItemID)
            {
                Clear();
                mItemID = (int)data.ID;

                if (!ItemBase.IsToolID(mItemID) && data.ItemType == EItemType.EItem_Furniture)
                {
                    ushort fruniturInteractID = data.SpawnID;
                    InteractEntityData iData = InteractEntityManager.Instance().GetData(fruniturInteractID);
                    if (iData != null)
                        mHoldingLayer = iData.layer;
                }
            }

            // 3 is the max level
            int sourceLeft = itemCount;
            int remaining = itemCount;
            int remainingBeforeLevel = itemCount;
            int[] largeStacks = new int[3] { 0, 0, 0 };
            int tempMaxEntityCount = MaxEntityCount;

            // Example with HoldCounts {2,5,10}, count 23 and MaxEntityCount 5: level 2 takes
            // 23/10=2 and leaves 3, level 1 takes 3/5=0, and level 0 takes 3/2=1, with the
            // remainder 1 rounding it up to 2. That asks for 2 large and 2 small objects, each
            // target capped by what the cap has left and stored as a delta from mOldCountList.
            for (int i = 2; i >= 0; --i)
            {
                // Levels missing from either array are skipped, so their delta stays 0.
                if (data.HoldCounts.Length <= i || data.HoldIDs.Length <= i)
                {
                    continue;
                }
                remainingBeforeLevel = remaining;
                sourceLeft = remaining / data.HoldCounts[i];
                remaining = remaining % data.HoldCounts[i];
                if (i == 0 && remaining > 0)
                {
                    ++sourceLeft;
                }

                sourceLeft = Mathf.Min(tempMaxEntityCount, sourceLeft);

                ResourceID resourceID = data.HoldIDs[i];
                if (resourceID == ResourceID.INVALID)
                {//HoldIDs配置错误
                    // An invalid resource at this level restores the remaining count so the lower
                    // levels absorb it, and the cap is not reduced.
                    remaining = remainingBeforeLevel;
                    continue;
                }

                largeStacks[i] = sourceLeft - mOldCountList[i];
                tempMaxEntityCount -= sourceLeft;
            }

            // Deltas are applied from level 2 down: a positive delta adds the missing objects, and
            // a negative one removes the surplus from that level's block.
            for (int i = 2; i >= 0; --i)
            {
                if (largeStacks[i] > 0 && data.HoldIDs.Length > i)
                {
                    var resourceID = data.HoldIDs[i];
                    if (resourceID != ResourceID.INVALID)
                    {
                        AddLevelEntity(i, largeStacks[i], resourceID);
                    }
                }
                else if (largeStacks[i] < 0)
                {
                    RemoveLevelEntity(i, -largeStacks[i]);
                }
            }
        }

        protected void RemoveLevelEntity(int level, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                RemoveOneLevelEntity(level);
            }
        }

        /// <summary>
        /// Takes the entity just before the end of the block computed for this level and destroys
        /// it. If the counts from level 2 down to this level sum to zero, nothing is removed. Later
        /// entries shift down and are renumbered.
        /// </summary>
        protected void RemoveOneLevelEntity(int level)
        {
            int index = 0;
            for (int i = 2; i >= level; --i)
            {
                index += mOldCountList[i];
            }
            if (index == 0)
            {
                return;
            }
            index--;
            HoldEntity entity = HoldList[index];
            HoldList.RemoveAt(index);

            GameObject.Destroy(entity.gameObject);

            mOldCountList[level]--;

            RefreshBack(index);
        }

        protected void AddLevelEntity(int level, int count, ResourceID resID)
        {
            for (int i = 0; i < count; ++i)
            {
                AddOneLevelEntity(level, resID);
            }
        }

        /// <summary>
        /// Inserts the new entity at the end of its level's block. For example, counts level2=3,
        /// level1=2, level0=1 put a new level-1 object at index 5, before the level-0 one. The
        /// instance is created under this group's transform.
        /// </summary>
        protected void AddOneLevelEntity(int level, ResourceID resID, float scale = 1f)
        {
            int index = 0;
            for (int i = 2; i >= level; --i)
            {
                index += mOldCountList[i];
            }

            GameObject obj = ResourceManager.instance.CreateResInstance<GameObject>(resID, CachedTransform);
            HoldEntity entity = obj.GetComponentInChildren<HoldEntity>();
            if (entity == null)
            {
                entity = obj.AddComponent<HoldEntity>();
            }
            HoldList.Insert(index, entity);
            ItemData data = ItemManager.instance.GetItemData((uint)this.mItemID);
            // For non-furniture items, each added entity without FixedRotation turns this group's
            // local rotation a further 180 degrees about Y.
            if (data != null && data.ItemType != EItemType.EItem_Furniture)
            {
                if (!entity.FixedRotation)
                    CachedTransform.localRotation = (Quaternion.Euler(0, 180, 0)) * CachedTransform.localRotation;
            }

            // The index and level are passed before the count update; entries after the new one
            // are renumbered from index+1.
            entity.Init(mOwner, index, level);

            mOldCountList[level]++;
            Transform meshContainer = TransformComponent.GetMeshContainer(obj);
            if (meshContainer != null)
            {
                meshContainer.localScale *= scale;
            }

            RefreshBack(index + 1);
        }

        /// <summary>
        /// Gives each entity from index onward its new list position after an insert or removal.
        /// </summary>
        protected void RefreshBack(int index)
        {
            for (int i = index; i < HoldList.Count; ++i)
            {
                HoldList[i].RefreshIndex(i);
            }
        }

        /// <summary>
        /// Appends the entity at the next index as level 0 and reparents it under this group.
        /// </summary>
        protected void AddOneHoldEntity(HoldEntity entity)
        {
            HoldList.Add(entity);
            entity.Init(mOwner, HoldList.Count - 1, 0);

            entity.CachedTransform.parent = this.CachedTransform;
        }

        //每次new的物体，其父对象不能为bs的更新对象，不方便，如果有，会重置位子，
        public override void OnUpdate(float gameTime, float deltaTime)
        {
            base.OnUpdate(gameTime, deltaTime);

            //re-set parent's rotation
            CachedTransform.rotation = Quaternion.identity;

            //add speed measurement
            if (HoldList.Count > 0)
            {
                // Speed is the displacement since the last update divided by deltaTime; for
                // example, 0.1 units in 0.02 s gives 5, stored squared as 25.
                Vector3 currPos = mOwner.Position;
                Vector3 speed = currPos - mOwnerOldPos;
                speed /= deltaTime;
                mOwnerSpeedSqr = speed.sqrMagnitude;
            }

            // Updated even when nothing is held, so the first measurement after picking something
            // up covers a single frame.
            mOwnerOldPos = mOwner.Position;

            for (int i = 0; i < HoldList.Count; ++i)
                HoldList[i].FakeUpdate(gameTime, deltaTime);
        }


        /// <summary>
        /// Hides entries from the top of the stack so that a 1 - ratio share stays visible, with at
        /// least one shown; stacks of 10 or more are treated as 10. For example, 4 entities at
        /// ratio 0.5 hide indices 3 and 2, and 15 entities at 0.5 keep 5 visible and hide indices
        /// 14 down to 5. Does nothing for directly held entities.
        /// </summary>
        public void HideTopRatio(float ratio)
        {
            if (mItemID == -1)
            {
                return;
            }
            int oldNum = HoldList.Count;
            int realNum = 1;
            if (oldNum >= 10)
            {
                realNum = (int)(10 * (1.0f - ratio));
            }
            else
            {
                realNum = (int)(oldNum * (1.0f - ratio));
            }

            realNum = Mathf.Max(realNum, 1);

            int endIndex = Mathf.Max(oldNum - realNum, 0);
            for (int i = 0; i < endIndex; ++i)
            {
                var entity = HoldList[oldNum - i - 1];
                entity.SetVisible(false);
            }
        }

        /// <summary>
        /// Shows entries from the bottom: ratio times the count, or times 10 for stacks of 10 or
        /// more, clamped to 1..count. For example, 15 entities at 0.5 show indices 0 to 4. It never
        /// hides anything.
        /// </summary>
        public void ShowBottomRatio(float ratio)
        {
            if (mItemID == -1)
            {
                return;
            }

            int realNum = 0;
            if (HoldList.Count >= 10)
            {
                realNum = (int)(10 * ratio);
            }
            else
            {
                realNum = (int)(HoldList.Count * ratio);
            }

            realNum = Mathf.Clamp(realNum, 1, HoldList.Count);

            for (int i = 0; i < realNum; ++i)
            {
                var entity = HoldList[i];
                entity.SetVisible(true);
            }
        }

        /// <summary>
        /// Tools and unknown IDs answer false; only an item whose sub type is the crib counts.
        /// </summary>
        public bool IsHoldingFeedingTrough()
        {
            if (ItemBase.IsToolID(mItemID))
                return false;
            //holding entity relative to content prefab
            var data = ConfigDataManager.instance.GetDataItemById<ItemData>((uint)mItemID);
            if (data != null)
            {
                return data.SubType == EItemSubType.Furniture_Crib;
            }

            return false;
        }

        public bool IsHoldingFurniture()
        {
            if (ItemBase.IsToolID(mItemID))
                return false;

            var data = ConfigDataManager.instance.GetDataItemById<ItemData>((uint)mItemID);
            if (data != null)
            {
                return data.ItemType == EItemType.EItem_Furniture;
            }

            return false;
        }

        /// <summary>
        /// Returns null unless a furniture item or a building is held; the ID comes from
        /// GetInteractID.
        /// </summary>
        public InteractEntityData GetInteractEntityData()
        {
            InteractEntityData d = null;
            if (IsHoldingFurniture() || IsHoldingBuilding())
            {
                ushort fruniturInteractID = GetInteractID();
                d = InteractEntityManager.Instance().GetData(fruniturInteractID);
            }

            return d;
        }

        public bool IsHoldingBuilding()
        {
            return mHoldBuilding;
        }
        /// <summary>
        /// Any directly held entity that is not a Building counts as an animal.
        /// </summary>
        public bool IsHoldingAnimal()
        {
            return IsHoldingSpecial() && !IsHoldingBuilding();
        }
        /// <summary>
        /// A directly held entity gives its building content's DataID or its animal's interact
        /// entity DataID. An item that is not a tool gives its SpawnID. Everything else gets
        /// InvalidID.
        /// </summary>
        public ushort GetInteractID()
        {
            if (this.mItemID == -1 && IsHoldingSpecial())
            {
                var entity = HoldList[0];
                if (IsHoldingBuilding())
                {
                    var building = entity.GetComponent<Building>();
                    return building.Content.DataID;
                }
                else
                {
                    var animal = entity.GetComponent<Animal>();
                    return animal.GetInteractEntity().DataID;
                }
            }

            if (!ItemBase.IsToolID(mItemID))
            {
                var data = ConfigDataManager.instance.GetDataItemById<ItemData>((uint)mItemID);
                if (data != null)
                {
                    return data.SpawnID;
                }
            }

            return InteractEntity.InvalidID;
        }
    }
}
