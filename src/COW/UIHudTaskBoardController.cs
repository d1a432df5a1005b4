/*
 * Drives a task-board HUD panel that shows the local player's main task and a list of daily tasks,
 * and lets the player select one, refresh it or claim its reward. OnUIInit builds the view,
 * gathers three requirement and three reward slots and wires button callbacks once. OnUIOpen
 * resolves the player, fills the main task summary and builds the daily list, then subscribes to
 * the task-added event, whose handler rebuilds both parts and reuses list rows by index. The
 * selection is kept as an index into m_lstTaskItems, with -1 meaning no daily task, and the click
 * handlers read it to decide which task the reward and refresh buttons act on.
 */
using System.Collections.Generic;

namespace COW
{
    using SolneZa;
    using UnityEngine;

    public class UIHudTaskBoardController : SolneZa.UIBaseController
    {
        private HudTaskBoardView m_View;
        protected GameObject m_objectItemPrefabRes;
        private List<UIInventorySlot> m_RequirementItemSlots = new List<UIInventorySlot>();
        private List<UIInventorySlot> m_RewardItemSlots = new List<UIInventorySlot>();
        private List<UIHudTaskDataItem> m_lstTaskItems = new List<UIHudTaskDataItem>();

        /// <summary>
        /// Index into m_lstTaskItems of the selected daily task. -1 means no daily task is
        /// selected, which is also the state after the main task is clicked.
        /// </summary>
        private int selectedDailyTaskIndex = -1;
        /// <summary>
        /// Resolves the stored index to a list entry and returns null when it is negative or past
        /// the end; with three entries, index 3 yields null.
        /// </summary>
        private UIHudTaskDataItem lastSelectItem
        {
            get
            {
                if (selectedDailyTaskIndex < 0 || selectedDailyTaskIndex > m_lstTaskItems.Count - 1)
                {
                    return null;
                }
                return m_lstTaskItems[selectedDailyTaskIndex];
            }
        }
        private Player _currentPlayer;
        /// <summary>
        /// Three fixed slots in the main task summary, filled from the view in OnUIInit and set by
        /// UpdateMainTaskData.
        /// </summary>
        private UITaskItemSlot[] mainTaskRewardItems = new UITaskItemSlot[3];

        private EMenuID _currentMenuID;

        private int _currentGold;//当前金币数
        private int _targetGold;//目标金币

        private int _currentSelectedCRDataIdx;
        
        private ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;
        private Winter.InteractEntity _ownerInteractEntity = null;
        public void SetOwnerInteractEntity(Winter.InteractEntity ent)
        {
            _ownerInteractEntity = ent;
        }

        private Winter.GameTaskData _mainTaskDat; // store current main task data;

        public static SolneZa.ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDTASKBOARD;
        }
        public UIHudTaskBoardController() { }
        /// <summary>
        /// Runs once when the UI is created. It builds the view, loads the row prefab that
        /// RefreshList clones, and registers click handlers. Both slot lists are filled in the
        /// order 0, 1, 2, so index i in each list is the i-th view slot, which the click handlers
        /// rely on.
        /// </summary>
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<HudTaskBoardView>();
            SolneZa.UIScrollViewDragRepositionHelper.AddDragRepositionHelper(m_View.taskListScrollView);
            m_objectItemPrefabRes = TsiU.TSingleton<SolneZa.ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDTASKBOARD_LISTITEM) as GameObject;
            EventDelegate.Add(m_View.BtnGetReward.onClick, OnGetRewardBtnClick);
            EventDelegate.Add(m_View.BtnClose.onClick, OnCloseBtnClick);
            m_RequirementItemSlots.Add(m_View.requirementSlotInst0);
            m_RequirementItemSlots.Add(m_View.requirementSlotInst1);
            m_RequirementItemSlots.Add(m_View.requirementSlotInst2);
            m_RewardItemSlots.Add(m_View.rewardSlotInst0);
            m_RewardItemSlots.Add(m_View.rewardSlotInst1);
            m_RewardItemSlots.Add(m_View.rewardSlotInst2);
            // The fixed count 3 matches the three slots just added to each list.
            for (int i = 0; i < 3; ++i)
            {
                m_RequirementItemSlots[i].SetVisible(false);
                m_RewardItemSlots[i].SetVisible(false);
            }
            m_View.tipItem.init();
            m_View.LabelRewardMoney.text = 0.ToString();
            mainTaskRewardItems[0] = m_View.mainTaskRewardItem0;
            mainTaskRewardItems[1] = m_View.mainTaskRewardItem1;
            mainTaskRewardItems[2] = m_View.mainTaskRewardItem2;
            EventDelegate.Add(m_View.mainTaskGroup.onClick, OnMainTaskClick);
            EventDelegate.Add(m_View.BtnRefreshDailyBtn.onClick, OnRefreshDailyTaskClick);
            m_View.mainTaskSelectedFrame.SetVisible(false);
            m_View.BtnGetReward.isEnabled = false;

            // Each requirement slot gets a delegate by method name, with its index and the slot
            // itself bound as the two parameters, so OnRecipeSlotBtnClick receives the pressed
            // slot. The uint loop variable makes the bound index a uint, matching the handler's
            // first parameter.
            for (uint i = 0; i < (uint)m_RequirementItemSlots.Count; ++i)
            {
                UIInventorySlot inventorySlot = m_RequirementItemSlots[(int)i];
                EventDelegate onSelectThisResultBtnClick = new EventDelegate(this, "OnRecipeSlotBtnClick");
                onSelectThisResultBtnClick.parameters[0] = new EventDelegate.Parameter(i);
                onSelectThisResultBtnClick.parameters[1] = new EventDelegate.Parameter(inventorySlot);
                inventorySlot.GetComponent<UIButton>().onClick.Add(onSelectThisResultBtnClick);
            }
        }
        /// <summary>
        /// Runs on each open. It clears the detail texts, caches the local player on the first open
        /// only, and syncs both gold counters. It hides the main-task reward slots before
        /// UpdateMainTaskData shows the ones that apply, then builds the daily list from scratch
        /// (refresh off). The task-added subscription made here is removed in OnUIDestory.
        /// </summary>
        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            m_View.TargetNameTitle.SetVisible(false);
            m_View.LabelDetail.text = string.Empty;
            if(_currentPlayer == null)
            {
                _currentPlayer = GameFacade.CurrentLocalPlayer();
            }
            _currentGold = _targetGold = _currentPlayer.Gold;
            for (uint i = 0; i < 3; ++i)
            {
                mainTaskRewardItems[i].SetVisible(false);
            }
            UpdateMainTaskData();
            UpdateDailyTaskData();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)SolneZa.EventID.GAME_TASK_ADD, OnTaskboardChanged);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)SolneZa.EventID.GAME_TASK_ADD, OnTaskboardChanged);
        }

        /// <summary>
        /// Handles the task-added event like an open, except the daily list is rebuilt in refresh
        /// mode, so entries are replaced in place instead of the list being cleared first.
        /// </summary>
        void OnTaskboardChanged(params object[] data)
        {
            for (uint i = 0; i < 3; ++i)
            {
                mainTaskRewardItems[i].SetVisible(false);
            }
            UpdateMainTaskData();
            UpdateDailyTaskData(true);
        }

        /// <summary>
        /// Order matters: AddTaskData rebuilds the data list first, then RefreshList binds that
        /// list to grid rows.
        /// </summary>
        private void UpdateDailyTaskData(bool refresh=false)
        {
            AddTaskData(refresh);
            RefreshList();
        }

        /// <summary>
        /// Looks up the config entry for the player's main task ID. If it is found, the summary
        /// labels are filled and up to three reward slots are set: regular reward items first, then
        /// the unlock item, then the target of the unlock chem reaction, each only while a slot
        /// remains. For example, two reward items fill slots 0 and 1, an unlock item takes slot 2,
        /// and the chem reward is not shown because i has reached 3.
        /// </summary>
        private void UpdateMainTaskData()
        {
            _mainTaskDat = TsiU.TSingleton<ConfigDataManager>.instance.GetDataItemById<Winter.GameTaskData>(_currentPlayer.GetMainTaskID());
            if (_mainTaskDat != null)
            {
                Debug.Log("mainTaskDat:" + _mainTaskDat.ID + "//" + _mainTaskDat.GetName());
                m_View.mainTaskGroup.SetVisible(true);
                m_View.mainTaskNameLabel.text = _currentPlayer.GetMainTaskName();
                m_View.LabelDetail.text = _currentPlayer.GetMainTaskDescription();
                m_View.mainTaskGoldBonusLabel.text = _mainTaskDat.RewardGold.ToString();
                m_View.mainTaskExpBonusLabel.text = _mainTaskDat.RewardExp.ToString();
                int itemID = -1;
                uint i = 0;
                // Stops at the first index past RewardItemArray. i stays in scope after the loop
                // as the next free slot.
                for (; i < 3; ++i) // max three items
                {
                    if (_mainTaskDat.RewardItemArray.Length > i)
                    {
                        Debug.Log("set main task reward item:" + i);
                        itemID = _mainTaskDat.RewardItemArray[i];
                        trySetRewardItem(itemID, mainTaskRewardItems[i], _mainTaskDat.RewardItemCount[i]);
                    }
                    else
                    {
                        break;
                    }
                }
                // Unlock rewards are shown with amount 1 and flagged as unlock items.
                if (i < 3 && _mainTaskDat.RewardUnlockItem > 0)
                {
                    trySetRewardItem((int)_mainTaskDat.RewardUnlockItem, mainTaskRewardItems[i], 1,true);
                    ++i;
                }
                if (i < 3 && _mainTaskDat.RewardUnlockChem > 0)
                {
                    // A chem reaction reward is shown as the item it produces, its TargetID.
                    Winter.ChemReactionData crDat = TsiU.TSingleton<ConfigDataManager>.instance.GetDataItemById<Winter.ChemReactionData>(_mainTaskDat.RewardUnlockChem);
                    trySetRewardItem(crDat.TargetID, mainTaskRewardItems[i], 1,true);
                    ++i;
                }
            }
            else
            {
                m_View.mainTaskGroup.SetVisible(false);
            }
        }

        /// <summary>
        /// Makes the slot visible and shows the item's icon, the given amount (-1 when none is
        /// passed) and the unlock flag.
        /// </summary>
        void trySetRewardItem(int targetItemID, UITaskItemSlot targetSlot, int amount=-1, bool isUnlockItem = false)
        {
            
            Winter.ItemDataBase itemDat = getItemDataBaseByID(targetItemID);
            targetSlot.SetVisible(true);
            targetSlot.setIcon(itemDat.Icon);
            targetSlot.setAmount(amount);
            targetSlot.isUnlockItem(isUnlockItem);
        }

        /// <summary>
        /// Item IDs span two tables: IDs that Winter.ItemBase.IsToolID accepts are read from the
        /// tool data, and all others from the item data.
        /// </summary>
        Winter.ItemDataBase getItemDataBaseByID(int targetItemID)
        {
            Winter.ItemDataBase itemDat = null;
            if (Winter.ItemBase.IsToolID(targetItemID))
            {
                itemDat = Winter.ItemManager.instance.GetToolData((uint)targetItemID);
            }
            else
            {
                itemDat = Winter.ItemManager.instance.GetItemData((uint)targetItemID);
            }

            return itemDat;
        }

        /// <summary>
        /// Turns the player's daily tasks into row entries, each holding its position in DailyTasks
        /// and the resolved data of both items. In refresh mode, existing entries are overwritten
        /// by index. In both modes, missing entries are appended and surplus ones removed, so the
        /// list ends with one entry per daily task. Refresh example: 3 entries and now 2 tasks
        /// means entries 0 and 1 are replaced and entry 2 is removed.
        /// </summary>
        void AddTaskData(bool isRefresh)
        {
            int i = 0;
            if (!isRefresh)
            {
                m_lstTaskItems.Clear();
            }
            for (i = 0; i < _currentPlayer.TaskInfo.DailyTasks.Count; ++i)
            {
                SingleDailyTask dailyTaskDat = _currentPlayer.TaskInfo.DailyTasks[i];
                // idx is the task's position in DailyTasks, the value that selection,
                // FinishDailyTask and RefreshDailyTask all use.
                UIHudTaskDataItem taskItem = new UIHudTaskDataItem() { idx = (ushort)(i), p1Dat = getItemDataBaseByID(dailyTaskDat.P1ID), p2Dat = getItemDataBaseByID(dailyTaskDat.P2ID), taskDat = dailyTaskDat };
                // Without refresh, the list was cleared above, so this appends from index 0. The
                // trim below only shortens the list when it is longer than the task count.
                if(isRefresh && i < m_lstTaskItems.Count)
                {
                    m_lstTaskItems[i] = taskItem;
                }
                else
                {
                    m_lstTaskItems.Add(taskItem);
                }
            }
            // After the loop, i equals the task count, even when there are no tasks, so it is the
            // first surplus index.
            if (i < m_lstTaskItems.Count)
            {
                m_lstTaskItems.RemoveRange(i, m_lstTaskItems.Count - i);
            }
        }

        /// <summary>
        /// Binds each entry to the grid child at the same index. Existing children are reused and
        /// the prefab is cloned only for extra rows. Children past the entry count are deactivated
        /// rather than destroyed, so a later rebuild can reuse them.
        /// </summary>
        private void RefreshList()
        {
            bool addItemButtonClick = false;
            for (int i = 0; i < m_lstTaskItems.Count; ++i)
            {
                UIHudTaskDataItem taskItem = m_lstTaskItems[i];
                GameObject item;
                if (i < m_View.Grid.gameObject.transform.childCount)
                {
                    addItemButtonClick = false;
                    item = m_View.Grid.gameObject.transform.GetChild(i).gameObject;
                    item.SetActive(true);
                }
                else
                {
                    addItemButtonClick = true;
                    item = NGUITools.AddChild(m_View.Grid.gameObject, m_objectItemPrefabRes);
                }
                taskItem.itemGO = item;
                taskItem.SetupItem(m_View.Grid);

                // Only freshly cloned rows get a click handler, so reused rows are not registered
                // twice. A reused row keeps the delegate bound to the entry made when it was
                // cloned. OnItemLineClick reads only that entry's idx, which equals the row index.
                if (addItemButtonClick)
                {
                    EventDelegate onSelectThisItemBtnClick = new EventDelegate(this, "OnItemLineClick");
                    onSelectThisItemBtnClick.parameters[0] = new EventDelegate.Parameter(taskItem);
                    taskItem.itemGO.GetComponentInChildren<UIButton>().onClick.Add(onSelectThisItemBtnClick);
                }
            }

            for (int i = m_lstTaskItems.Count; i < m_View.Grid.gameObject.transform.childCount; ++i)
            {
                m_View.Grid.gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }
            // The grid is laid out four per line. The detail group is hidden after every rebuild,
            // while selectedDailyTaskIndex is left unchanged.
            m_View.Grid.maxPerLine = 4;
            m_View.taskListScrollView.RepositionGrid(m_View.Grid);
            m_View.taskIntroGroup.SetActive(false); // hide task detail group
        }

        #region button click register

        /// <summary>
        /// Closing works by dispatching the board toggle event, not by closing this UI directly.
        /// </summary>
        private void OnCloseBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((ushort)EventID.ToggleTaskBoard);
        }

        /// <summary>
        /// A selected daily task takes precedence. Otherwise the main task is claimed only while
        /// its selection frame is visible.
        /// </summary>
        private void OnGetRewardBtnClick()
        {
            if (lastSelectItem != null)
            {
                _currentPlayer.FinishDailyTask(lastSelectItem.idx);
            }
            else if (m_View.mainTaskSelectedFrame.isVisible)
            {
                _currentPlayer.FinishMainTask();
            }
        }

        /// <summary>
        /// Selects a daily row. It clears the old highlight and stores the new index. Requirement
        /// slot 0 is filled from P1, and slot 1 from P2 when P2 resolved to item data; the rest are
        /// hidden. All reward slots are hidden, leaving only the gold and exp labels. The reward
        /// button is enabled only when the player reports the task ready to finish.
        /// </summary>
        private void OnItemLineClick(UIHudTaskDataItem item)
        {
            m_View.taskIntroGroup.SetActive(true);
            AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID, 1.0f);

            m_View.TargetNameTitle.SetVisible(false);
            m_View.LabelDetail.text = string.Empty;

            if (lastSelectItem != null)
            {
                lastSelectItem.setSelected(false);
            }
            // lastSelectItem reads this index, so from here on it returns the newly chosen entry.
            selectedDailyTaskIndex = item.idx;
            lastSelectItem.setSelected(true);
            m_View.mainTaskSelectedFrame.SetVisible(false);
            

            // i counts filled requirement slots. It starts at 1 because slot 0 always holds P1.
            int i = 1;
            m_RequirementItemSlots[0].SetVisible(true);
            m_RequirementItemSlots[0].setIcon(lastSelectItem.p1Dat.Icon);
            m_RequirementItemSlots[0].setAmount(lastSelectItem.taskDat.P1Count);
            List<byte> levels = new List<byte>();
            levels.Add(lastSelectItem.taskDat.P1Level);
            m_RequirementItemSlots[0].showLevels(levels);
            m_RequirementItemSlots[0].setItemName(getItemDataBaseByID(lastSelectItem.taskDat.P1ID).GetLocalizedName());
            if (lastSelectItem.p2Dat != null)
            {
                m_RequirementItemSlots[1].SetVisible(true);
                m_RequirementItemSlots[1].setIcon(lastSelectItem.p2Dat.Icon);
                m_RequirementItemSlots[1].setAmount(lastSelectItem.taskDat.P2Count);
                levels.Clear();
                levels.Add(lastSelectItem.taskDat.P2Level);
                m_RequirementItemSlots[1].showLevels(levels);
                m_RequirementItemSlots[1].setItemName(getItemDataBaseByID(lastSelectItem.taskDat.P2ID).GetLocalizedName());
                ++i;
            }
            for (; i < m_RequirementItemSlots.Count; ++i)
            {
                m_RequirementItemSlots[i].SetVisible(false);
            }
            for (i = 0; i < 3; ++i)
            {
                m_RewardItemSlots[i].SetVisible(false);
            }

            // The title is a localized fixed string for daily tasks, not the task's own name.
            m_View.TargetNameTitle.text = TsiU.TSingleton<SolneZa.LocManager>.instance.DoLoc("UITXT_TASK_DAILY");
            m_View.LabelRewardMoney.text = lastSelectItem.taskDat.RewardGold.ToString();
            m_View.LabelRewardExp.text = lastSelectItem.taskDat.RewardExp.ToString();
            m_View.BtnGetReward.isEnabled = _currentPlayer.IsDailyTaskReadyToFinish(lastSelectItem.idx);
        }

        /// <summary>
        /// Moves the tooltip to the clicked slot and shows the name of the slot's tool or item. A
        /// slot with neither leaves the tooltip hidden.
        /// </summary>
        void OnRecipeSlotBtnClick(uint idx, UIInventorySlot slot)
        {
            m_View.tipItem.transform.localPosition = slot.transform.localPosition;
            if (slot.toolData != null || slot.itemData != null)
            {
                if (slot.isTool)
                {
                    m_View.tipItem.setName(slot.toolData.GetLocalizedName());
                }
                else
                {
                    m_View.tipItem.setName(slot.itemData.GetLocalizedName());
                }
                m_View.tipItem.show(true);
            }
        }

        /// <summary>
        /// Refreshing acts only on a selected daily task, using its index in DailyTasks.
        /// </summary>
        void OnRefreshDailyTaskClick()
        {
            if (lastSelectItem != null)
            {
                _currentPlayer.RefreshDailyTask(lastSelectItem.idx);
            }
        }

        /// <summary>
        /// Selects the main task. It shows the main task's frame and drops any daily selection.
        /// Requirements are laid out as consumed items followed by checked items, which get a plus
        /// icon. Rewards are laid out as items followed by the unlock item and the unlock chem
        /// target, each limited by the slots left. Unused slots in both lists are hidden.
        /// </summary>
        void OnMainTaskClick()
        {
            m_View.taskIntroGroup.SetActive(true);
            m_View.mainTaskSelectedFrame.SetVisible(true);
            if (lastSelectItem != null)
            {
                lastSelectItem.setSelected(false);
            }
            selectedDailyTaskIndex = -1;

            if (_mainTaskDat != null)
            {
                int i = 0;
                m_View.TargetNameTitle.SetVisible(true);
                m_View.LabelDetail.text = _currentPlayer.GetMainTaskDescription();
                List<byte> levels = new List<byte>();
                // Consumed items fill slots from index 0.
                for (; i < _mainTaskDat.ContentConsumeIDArray.Length; ++i)
                {
                    m_RequirementItemSlots[i].SetVisible(true);
                    m_RequirementItemSlots[i].setIcon(getItemDataBaseByID(_mainTaskDat.ContentConsumeIDArray[i]).Icon);
                    m_RequirementItemSlots[i].setAmount((uint)_mainTaskDat.ContentConsumeCountArray[i]);
                    m_RequirementItemSlots[i].setItemName(getItemDataBaseByID(_mainTaskDat.ContentConsumeIDArray[i]).GetLocalizedName());
                    levels.Clear();
                    levels.Add(_mainTaskDat.ContentConsumeLevelArray[i]);
                    m_RequirementItemSlots[i].showLevels(levels);
                }
                // Checked items continue where consumed items stopped, up to the last slot. For
                // example, one consumed and three checked items put the consumed item in slot 0
                // and the first two checked items in slots 1 and 2.
                for (int j = 0; j < _mainTaskDat.ContentCheckIDArray.Length && i < m_RequirementItemSlots.Count; ++i, ++j)
                {
                    m_RequirementItemSlots[i].SetVisible(true);
                    m_RequirementItemSlots[i].setIcon(getItemDataBaseByID(_mainTaskDat.ContentCheckIDArray[j]).Icon);
                    m_RequirementItemSlots[i].setAmount((uint)_mainTaskDat.ContentCheckCountArray[j]);
                    m_RequirementItemSlots[i].setPlusIconEnable(true);
                    m_RequirementItemSlots[i].setItemName(getItemDataBaseByID(_mainTaskDat.ContentCheckIDArray[j]).GetLocalizedName());
                    levels.Clear();
                    levels.Add(_mainTaskDat.ContentCheckLevelArray[j]);
                    m_RequirementItemSlots[i].showLevels(levels);
                }
                for (; i < m_RequirementItemSlots.Count; ++i)
                {
                    m_RequirementItemSlots[i].SetVisible(false);
                }
                // i is reset because reward slots are a separate list indexed from 0.
                i = 0;
                for (; i < _mainTaskDat.RewardItemArray.Length; ++i)
                {
                    m_RewardItemSlots[i].SetVisible(true);
                    m_RewardItemSlots[i].setIcon(getItemDataBaseByID(_mainTaskDat.RewardItemArray[i]).Icon);
                    m_RewardItemSlots[i].setAmount((uint)_mainTaskDat.RewardItemCount[i]);
                    m_RewardItemSlots[i].setItemName(getItemDataBaseByID(_mainTaskDat.RewardItemArray[i]).GetLocalizedName());
                    levels.Clear();
                    levels.Add(_mainTaskDat.RewardItemLevel[i]);
                    m_RewardItemSlots[i].showLevels(levels);
                }
                // Unlock rewards show amount 1 with a plus icon and no level.
                if (i < m_RewardItemSlots.Count && _mainTaskDat.RewardUnlockItem > 0)
                {
                    m_RewardItemSlots[i].SetVisible(true);
                    m_RewardItemSlots[i].setIcon(getItemDataBaseByID((int)_mainTaskDat.RewardUnlockItem).Icon);
                    m_RewardItemSlots[i].setAmount(1);
                    m_RewardItemSlots[i].setPlusIconEnable(true);
                    m_RewardItemSlots[i].hideLevels();
                    m_RewardItemSlots[i].setItemName(getItemDataBaseByID((int)_mainTaskDat.RewardUnlockItem).GetLocalizedName());
                    ++i;
                }
                if (i < m_RewardItemSlots.Count && _mainTaskDat.RewardUnlockChem > 0)
                {
                    Winter.ChemReactionData crDat = TsiU.TSingleton<ConfigDataManager>.instance.GetDataItemById<Winter.ChemReactionData>(_mainTaskDat.RewardUnlockChem);
                    m_RewardItemSlots[i].SetVisible(true);
                    m_RewardItemSlots[i].setIcon(getItemDataBaseByID(crDat.TargetID).Icon);
                    m_RewardItemSlots[i].setAmount(1);
                    m_RewardItemSlots[i].setPlusIconEnable(true);
                    m_RewardItemSlots[i].hideLevels();
                    m_RewardItemSlots[i].setItemName(getItemDataBaseByID(crDat.TargetID).GetLocalizedName());
                    ++i;
                }
                for (; i < m_RewardItemSlots.Count; ++i)
                {
                    m_RewardItemSlots[i].SetVisible(false);
                }

                m_View.TargetNameTitle.text = _currentPlayer.GetMainTaskName();
                m_View.LabelRewardMoney.text = _mainTaskDat.RewardGold.ToString();
                m_View.LabelRewardExp.text = _mainTaskDat.RewardExp.ToString();
                // The button's state comes from the player's readiness check, as for daily tasks.
                m_View.BtnGetReward.isEnabled = _currentPlayer.IsMainTaskReadyToFinish();
            }
        }
        #endregion
    }
}
