/*
 * Runs chemical reactions at work stations for the local player: finding reaction config, checking
 * gold and materials, taking the cost, granting the product and tracking timed reactions.
 * DoReaction is the entry point. In an online game, a reaction with a time cost has its cost taken
 * locally and a start request sent over the reliable sequenced channel; the server then reports
 * progress through ReactionUpdateNotify into the shared active list. Other reactions go through
 * DoReactionImmediate, which consumes and rewards at once. The product level is taken from the
 * material stacks before they are consumed. One lazily created instance holds the active list.
 */
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using COW;
using SolneZa;
using message;

namespace Winter
{
    public class ChemReactionManager
    {
        public ChemReactionManager() {}
        /// <summary>
        /// Created on first access to Instance and kept for the rest of the run; Clear empties its
        /// list but keeps the instance.
        /// </summary>
        private static ChemReactionManager mInstance = null;

        public static ChemReactionManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ChemReactionManager();
                }
                return mInstance;
            }
        }

        // Active chem reactions on all rof stations
        private List<ActiveChemReaction> mActiveReacitons = new List<ActiveChemReaction>();
        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers affect
        /// GetActiveChemReaction and UpdateActiveChemReaction.
        /// </summary>
        public List<ActiveChemReaction> ActiveReacitons { get { return mActiveReacitons; } }
        public void Clear() { mActiveReacitons.Clear(); }

        /// <summary>
        /// Get ChemReactionData from configuration
        /// </summary>
        /// <param name="targetID"></param>
        /// <returns></returns>
        public ChemReactionData GetReactionData(int targetID)
        {
            // A linear scan by product id, not by reaction id. If several reactions make the same
            // target, the first in config order wins. Returns null when none match.
            var reactionDatas = ConfigDataManager.instance.GetDataList<ChemReactionData>();
            foreach (var data in reactionDatas)
            {
                if (data.TargetID == targetID)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Does the given player has the right to use the given chem reaction 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsReactionLocked(Player p, ChemReactionData data)
        {
            // Locked only when the reaction is lockable and the player has not unlocked it. The
            // reaction ID is narrowed to ushort for the unlock lookup.
            return data.HasLock && (!p.IsChemReactionUnlocked((ushort)data.ID));
        }

        /// <summary>
        /// Get all chem reactions belong to the given work stations
        /// </summary>
        /// <param name="workStationInteractID"></param>
        /// <returns></returns>
        public List<ChemReactionData> GetAllReactionData(ushort workStationInteractID)
        {
            var localPlayer = GameFacade.CurrentLocalPlayer();
            var reactionDatas = ConfigDataManager.instance.GetDataList<ChemReactionData>();
            var ret = new List<ChemReactionData>();
            foreach (var data in reactionDatas)
            {
                // Reactions locked for the local player are left out, so the list shows only
                // reactions the player can use at that station.
                if (data.BelongToWorkStation(workStationInteractID) && (!IsReactionLocked(localPlayer, data)))
                {
                    ret.Add(data);
                }
            }
            return ret;
        }

        public int GetReactionMaterialTypeCount(ChemReactionData reactionData)
        {
            // Materials 
            int mat_count = 0;
            // Only positive ids count as materials. For example, MaterialIDs [12,0,7,0] give 2.
            foreach (int mat in reactionData.MaterialIDs)
            {
                if (mat > 0)
                {
                    ++mat_count;
                }
            }
            return mat_count;
        }

        public uint GetAvailableMaterialCount(int materialID, bool inludingElites)
        {
            var mainPlayer = GameFacade.CurrentLocalPlayer();
            if (mainPlayer == null)
            {
                // With no local player, every material reads as 0 available.
                return 0u;
            }
            var inventory = mainPlayer.GetInventory();
            return inventory.GetItemCount(materialID, inludingElites, 0);
        }

        /// <summary>
        /// Do we have enought amount of anything needed for this chem reaction?
        /// </summary>
        /// <param name="reactionData"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public bool IsReactionReady(ChemReactionData reactionData, int amount = 1)
        {
            var localPlayer = GameFacade.CurrentLocalPlayer();
            if (localPlayer == null)
            {
                return false;
            }

            // Gold
            if (localPlayer.Gold < reactionData.GoldCost * amount)
            {
                return false;
            }

            var inventory = localPlayer.GetInventory();
            // Materials 
            for (int mat_index = 0; mat_index < ChemReactionData.REACTION_MAT_COUNT_MAX; mat_index++)
            {
                if (reactionData.MaterialIDs[mat_index] == 0)
                {
                    continue;
                }
                int mat = reactionData.MaterialIDs[mat_index];
                uint mat_count = reactionData.MaterialCounts[mat_index];
                if (!inventory.ContainsItem(mat, (uint)(mat_count * amount), 1, true))
                {
                    return false;
                }
            }
            return true;
        }

        private bool CheckInventorySlots(Player p, ChemReactionData reactionData)
        {
            // TargetID 0 means the reward is gold (see DoReactionReward), which needs no inventory
            // slot.
            if (reactionData.TargetID == 0)
            {
                return true;
            }
            var inventory = p.GetInventory();
            // Only asks whether the inventory is full, not whether the product would stack into an
            // existing slot.
            return !inventory.IsFull();
        }


        /// <summary>
        /// Get target workstation's active chem reaction
        /// </summary>
        /// <param name="workStationID"></param>
        /// <returns></returns>
        public ActiveChemReaction GetActiveChemReaction(ushort workStationID)
        {
            // Returns the first entry for the station, or null when that station has no reaction
            // in progress.
            for (int i = 0; i < ActiveReacitons.Count; i++)
            {
                if (ActiveReacitons[i].WorkStationID == workStationID)
                {
                    return ActiveReacitons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The inventory stacks the consume step takes the materials from (tools aside), first
        /// slots first, until each material's count is covered.
        /// </summary>
        public List<ItemBase> GetReactionItems(Player p, ChemReactionData reactionData)
        {
            var itemsToReact = new List<ItemBase>();
            var inventory = p.GetInventory();
            // Materials
            for (int mat_index = 0; mat_index < ChemReactionData.REACTION_MAT_COUNT_MAX; mat_index++)
            {
                int mat = reactionData.MaterialIDs[mat_index];
                if (mat == 0)
                {
                    continue;
                }
                // Used as a running remainder. It may go negative once the last stack taken
                // exceeds what is still needed.
                short mat_count = (short)reactionData.MaterialCounts[mat_index];
                
                // Tools are skipped, so they never appear in the list and never affect the product
                // level.
                if (ItemBase.IsToolID(mat))
                {
                    continue;
                }
                foreach (ItemBase item in inventory.GetAllItemSlots())
                {
                    // Whole stacks are taken in slot order until the count is covered. For
                    // example, needing 5 with stacks of 3 and 4 takes both (remainder 2, then -2),
                    // and later stacks are ignored.
                    if (mat_count > 0 && item != null && item.GetDataID() == mat)
                    {
                        itemsToReact.Add(item);
                        mat_count -= (short)item.GetCount();
                    }
                }
            }
            return itemsToReact;
        }

        /// <summary>
        /// The steps run in order: slot check, then gold, then materials. A full inventory
        /// therefore shows a floating message and spends nothing. Gold and material amounts are not
        /// checked here; IsReactionReady does that. Returns true once the slot check passes.
        /// </summary>
        public bool DoReactionConsume(Player p, ChemReactionData reactionData)
        {
            var ret = CheckInventorySlots(p, reactionData);
            if (!ret)
            {
                string error_msg = LocManager.instance.DoLoc("WTXT_CHEM_REACTION_FAIL_INVENTORY_FULL");
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { error_msg });
                return false;
            }

            p.ConsumeGold(reactionData.GoldCost);

            // Materials 
            Inventory inventory = p.GetInventory();
            for (int mat_index = 0; mat_index < ChemReactionData.REACTION_MAT_COUNT_MAX; mat_index++)
            {
                int mat = reactionData.MaterialIDs[mat_index];
                if (mat == 0)
                {
                    continue;
                }
                short mat_count = (short)reactionData.MaterialCounts[mat_index];

                // A tool material is consumed through ConsumeTool, and its count is not used.
                // Other materials are consumed by their configured count.
                if (ItemBase.IsToolID(mat))
                {
                    inventory.ConsumeTool(mat);
                }
                else
                {
                    inventory.ConsumeItem(mat, mat_count);
                }
            }
            return true;
        }

        /// <summary>
        /// Grants the product of one reaction scaled by count, shows a floating message and pushes
        /// the player's data to the server. It returns true in every branch, including when the
        /// item could not be added.
        /// </summary>
        public bool DoReactionReward(Player p, ChemReactionData reactionData, byte productLevel, int count = 1)
        {
            ItemBase product = null;
            Inventory inventory = p.GetInventory();
            if (reactionData.TargetID == 0)
            {
                string prod_msg = LocManager.instance.DoLoc("WTXT_CHEM_REACTION_GOT_GOLD", reactionData.TargetCount.ToString());
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { prod_msg });
                // The gold reward is TargetCount times count. The message above shows TargetCount
                // alone.
                p.AddGold(reactionData.TargetCount * count);
            }
            else
            {
                if (ItemBase.IsToolID(reactionData.TargetID))
                {
                    // Tools are created singly, without count or productLevel.
                    product = ItemManager.instance.CreateTool((uint)reactionData.TargetID, p);
                }
                else
                {
                    short product_count = (short)(reactionData.TargetCount * count);
                    product = ItemManager.instance.CreateItem((uint)reactionData.TargetID, p, product_count, productLevel);
                }
                var item_index = inventory.AddItem(product);
                // A negative index from AddItem is read as a full inventory and gets the failure
                // message instead of the success message.
                string prod_msg = item_index < 0 ?
                     LocManager.instance.DoLoc("WTXT_CHEM_REACTION_FAIL_INVENTORY_FULL")
                    : LocManager.instance.DoLoc("WTXT_CHEM_REACTION_SUCCESS", product.GetLocalizedName());

                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { prod_msg });
            }

            SaveLoadManager.instance.PushPlayerInfo2Server(p);
            return true;
        }

        public bool DoReactionImmediate(Player p, ChemReactionData reactionData)
        {
            // Items and level are read before DoReactionConsume runs, while the material stacks
            // are still in the inventory.
            List<ItemBase> used_materials = GetReactionItems(p, reactionData);
            byte product_level = GetProductLevel(used_materials);

            if (!DoReactionConsume(p, reactionData))
            {
                return false;
            }

            if (DoReactionReward(p, reactionData, product_level))
            {
                SaveLoadManager.instance.PushPlayerInfo2Server(p);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Averages material levels weighted by count, over whole stacks including any excess. For
        /// example, levels [1,3] with counts [2,2] give 8/4 = 2. Integer division rounds down, so
        /// [1,2] with [1,1] gives 1. An empty list or a zero total gives level 1.
        /// </summary>
        private byte GetProductLevel(List<ItemBase> itemsList)
        {
            int total_count = 0;
            int total_weight = 0;
            foreach (var item in itemsList)
            {
                if (ItemBase.IsToolID(item.GetDataID()))
                {
                    continue;
                }

                // Assumes every non-tool item in the list is an ItemEntity with parallel LevelList
                // and CountList.
                ItemEntity item_entity = (ItemEntity)item;
                var levels = item_entity.LevelList;
                var count_list = item_entity.CountList;
                for (int i = 0; i < levels.Count; i++)
                {
                    var count_ = count_list[i];
                    total_count += count_;
                    total_weight += levels[i] * count_;
                }
            }
            if (total_count == 0)
            {
                return 1;
            }

            return (byte)(total_weight / total_count);
        }

        public bool DoReaction(ushort workStationID, ChemReactionData reactionData)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
            {
                return false;
            }
            // The source workstation
            BoxElement belong_box = MatchGridManager.instance.GetBoxElement(workStationID);

            // Multi-player, Instances
            if (GameFacade.IsOnlineGame() && (reactionData.TimeCost > 0))
            {
                // Check the active reaction
                ActiveChemReaction actReaction = GetActiveChemReaction(belong_box.GlobalUniqueID);
                // A different reaction already running on the station blocks the start. The same
                // reaction may be started again while it is active.
                if (actReaction != null && (actReaction.ChemReactionID != reactionData.ID))
                {
                    BSLog.GeneralError("You cannot start another long chem reaction while the other one is in progress");
                    return false;
                }

                // Cache the reaction items
                List<ItemBase> itemsToReact = GetReactionItems(p, reactionData);

                // Taken before consumption, for the same reason as in DoReactionImmediate.
                int product_level = GetProductLevel(itemsToReact);
                if (DoReactionConsume(p, reactionData))
                {
                    // Send the chemical reaction request to server.
                    message.SL_ChemReaction_ID request = new message.SL_ChemReaction_ID();
                    request.WorkStationID = workStationID;
                    request.ChemReactionID = (ushort)reactionData.ID;
                    request.ProductLevel = (byte)product_level;
                    // No reward is given here. Progress for this station arrives later through
                    // ReactionUpdateNotify.
                    GameFacade.Send((ushort)MatchUDPMessageID.RUDP_CHEM_REACTION_START, request, (int)ChannelType.ReliableSequenced);
                    return true;
                }
            }
            if (GameFacade.IsOnlineGame())
            {
                // Only online immediate reactions are logged. Offline play goes straight to
                // DoReactionImmediate.
                GameEventLogger.LogEvtChemReactionImmediate((ushort)reactionData.ID);
            }
            return DoReactionImmediate(p, reactionData);
        }

        /// <summary>
        /// Only sends the finish request and returns true. Local state changes when the server's
        /// update arrives.
        /// </summary>
        public bool FinishReaction(ushort workStationID, ushort chemReactionID)
        {
            SL_ChemReaction_ID message = new SL_ChemReaction_ID();
            message.WorkStationID = workStationID;
            message.ChemReactionID = chemReactionID;

            GameFacade.Send((ushort)MatchUDPMessageID.RUDP_CHEM_REACTION_FINISH, message, (int)ChannelType.ReliableSequenced);
            return true;
        }

        public bool ReactionUpdateNotify(ushort workStationID, ushort chemReactionID, uint startTime, uint finishTime, int pendingCount, int finishedCount)
        {
            UpdateActiveChemReaction(workStationID, chemReactionID, startTime, finishTime, pendingCount, finishedCount);
            return true;
        }

        /// <summary>
        /// Matches on both station and reaction id. A match is updated, announced with
        /// CHEM_REACTION_CHANGED, and then removed after OnRemove if IsDone reports it finished. A
        /// new pair is appended and announced without the IsDone check.
        /// </summary>
        public void UpdateActiveChemReaction(ushort workStationID, ushort chemReactionID, uint startTime, uint finishTime, int pendingCount, int finishedCount)
        {
            for (int i = 0; i < mActiveReacitons.Count; i++)
            {
                ActiveChemReaction reaction = mActiveReacitons[i];
                if (reaction.WorkStationID == workStationID &&
                    reaction.ChemReactionID == chemReactionID)
                {
                    reaction.StartTime = startTime;
                    reaction.FinishTime = finishTime;
                    reaction.PendingCount = pendingCount;
                    reaction.FinishedCount = finishedCount;

                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.CHEM_REACTION_CHANGED, new object[] { workStationID, chemReactionID });

                    if (reaction.IsDone())
                    {
                        reaction.OnRemove();
                        // Removing inside the loop is fine because the method returns right after.
                        mActiveReacitons.RemoveAt(i);
                    }
                    return;
                }
            }

            mActiveReacitons.Add(new ActiveChemReaction(workStationID, chemReactionID, startTime, finishTime, pendingCount, finishedCount));
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.CHEM_REACTION_CHANGED, new object[] { workStationID, chemReactionID });
        }
    }
}
