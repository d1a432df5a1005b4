/*
 * Base class for items a player holds. Each virtual member gives a neutral default that item kinds
 * override: invalid type, data ID -1, count 1, and nothing droppable or edible. A use runs as
 * CanUse, then OnUse, then OnUseDone, and mIsBeingUsed blocks a second use until the first is
 * done. Two helpers send the cell or cells an item affects to the server over a reliable sequenced
 * channel.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    public class ItemBase
    {
        public static ushort GoldTreeSeedID = 5207;

        protected Player mOwner;

        protected bool mIsBeingUsed = false;

        /// <summary>
        /// Any ID below 5000 counts as a tool ID; the uint overload applies the same bound.
        /// </summary>
        public static bool IsToolID(int itemID)
        {
            return itemID < 5000;
        }

        public static bool IsToolID(uint itemID)
        {
            return itemID < 5000;
        }

        /// <summary>
        /// Example: 0 and 65535 both give false, while 1 gives true.
        /// </summary>
        public static bool IsValidItemID(ushort itemID)
        {
            return itemID != 0 && itemID != ushort.MaxValue;
        }
        
        public virtual Player Owner
        {
            get { return mOwner; }
        }

        public virtual void SetOwner(Player p)
        {
            mOwner = p;
        }

        public virtual EItemType GetItemType()
        {
            return EItemType.EItem_Invalid;
        }

        public virtual int GetDataID()
        {
            return -1;
        }

        public virtual ItemDataBase GetDataBase()
        {
            return null;
        }

        public virtual string GetName()
        {
            return string.Empty;
        }

        public virtual string GetLocalizedName()
        {
            return string.Empty;
        }

        public virtual string GetLocalizedDesc()
        {
            return string.Empty;
        }      

        public virtual bool IsBeingUsed()
        {
            return mIsBeingUsed;
        }

        public virtual uint GetCount(byte levelInclusive = 0)
        {
            return 1;
        }

        public virtual int GetSellPrice_All()
        {
            return 0;
        }

        public virtual uint GetMaxFoldCount()
        {
            return 1;
        }       

        public virtual bool IsFoldable()
        {
            return false;
        }

        public virtual string GetIcon()
        {
            return string.Empty;
        }

        public virtual int GetAverageLevel()
        {
            return 1;
        }

        public virtual void OnSelect()
        {
        }

        public virtual void OnUnselect()
        {
        }

        /// <summary>
        /// False while a use is in progress, from OnUse until OnUseDone.
        /// </summary>
        public virtual bool CanUse()
        {
            return !mIsBeingUsed;
        }
        
        public virtual void OnUse()
        {
            mIsBeingUsed = true;
        }

        public virtual bool IsTargetOperable(MatchGrid.Cell cell)
        {
            return true;
        }

        public virtual bool IsTargetOperable_Double(MatchGrid.Cell cell)
        {
            return true;
        }

        public virtual void OnAffectTarget()
        {
        }

        public virtual void OnUseDone()
        {
            mIsBeingUsed = false;
        }

        public virtual bool CanDrop()
        {
            return false;
        }

        public virtual void OnDrop(Vector3 pos)
        {
        }

        public virtual void OnDropFar()
        {

        }

        public virtual void Remove()
        {
        }

        // sort-of virtual operator==
        public virtual bool IsSameItem(ItemBase other)
        {
            // Items match by data ID only, so two items left at the base value of -1 compare
            // equal.
            return GetDataID() == other.GetDataID();
        }

        public virtual bool CanEat()
        {
            return false;
        }

        /// <summary>
        /// The cell coordinates are narrowed to sbyte and the map ID to byte to fit the message.
        /// Always returns true.
        /// </summary>
        protected bool NotifyServerUseAffect(MatchGrid grid, MatchGrid.Cell cell)
        {
            message.C2S_RUDP_Player_UseAffect_NTF ntf = new message.C2S_RUDP_Player_UseAffect_NTF()
            {
                MapID = (byte)grid.MapID,
                FocusCellX = (sbyte)cell.x,
                FocusCellZ = (sbyte)cell.z,
            };
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PLAYER_USE_AFFECT_NTF, ntf, (byte)message.ChannelType.ReliableSequenced);
            return true;
        }

        /// <summary>
        /// Flattens the cells into x,z pairs in list order: cells (1,2) and (3,4) give [1,2,3,4].
        /// </summary>
        protected bool NotifyServerUseAffectList(MatchGrid grid, List<MatchGrid.Cell> cellList)
        {
            sbyte[] coords = new sbyte[cellList.Count * 2];
            int index = 0;
            foreach (var cell in cellList)
            {
                coords [index] = (sbyte)cell.x;
                coords [index + 1] = (sbyte)cell.z;
                index += 2;
            }
            message.C2S_RUDP_Player_UseAffectList_NTF ntf = new message.C2S_RUDP_Player_UseAffectList_NTF()
            {
                MapID = (byte)grid.MapID,
                FocusCellCoords = coords,
            };
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PLAYER_USE_AFFECT_LIST_NTF, ntf, (byte)message.ChannelType.ReliableSequenced);
            return true;
        }

        public virtual void DestroyAfterUseDone()
        {
        }

        /// <summary>
        /// Relies on GetDataBase returning data, which the base class does not supply.
        /// </summary>
        public float[] GetChargeTimes()
        {
            return GetDataBase().GetChargeTimes();
        }

        /// <summary>
        /// True when the item's data lists charge times.
        /// </summary>
        public bool CanCharge
        {
            get
            {
                return GetChargeTimes () != null;
            }
        }
        /// <summary>
        /// debugging info, not to be shown in client, or for general use.
        /// Mainly for QA to check things.
        /// </summary>
        /// <returns>The debug info.</returns>
        public virtual string GetDebugInfo()
        {
            return string.Format("Item DebugInfo: {0} count: {1}",GetName(), GetCount());
        }
    }
}
