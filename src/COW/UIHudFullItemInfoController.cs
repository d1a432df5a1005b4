/*
 * Shows full details for one inventory item: its name, description, a 3D model, effect lines,
 * quality levels or tool durability, and its selling price. It also offers a split panel for
 * dividing the stack. OnUIInit builds the view, wires the buttons and creates a pool of 15
 * level-slot buttons. Each ITEM_SLOT_INFO_UPDATE event, handled in OnUpdateFullItemInfo, refills
 * every label, swaps the displayed model and shows one slot button per level. The split buttons
 * then act on that item or on the inventory's current selection, and report changes through
 * ITEM_INVENTORY_SLOT_CHANGE.
 */
using UnityEngine;
using Winter;
using System.Collections.Generic;
using SolneZa;

namespace COW
{
    public class UIHudFullItemInfoController : UIBaseController
    {
        private HudFullItemInfoView m_View;

        /// <summary>
        /// Size of the slot-button pool. The buttons are laid out five per row, so 15 gives three
        /// rows, and an item can show at most this many levels.
        /// </summary>
        private const int SPLIT_ITEM_SLOT_LIST_MAX = 15;
        private GameObject item3DModelGroup;
        private GameObject currentModel;
        /// <summary>
        /// Layer of the model placed in the view, reapplied to every replacement model so it
        /// renders the same way.
        /// </summary>
        private int currentModelLayer;
        /// <summary>
        /// Inventory slot index from the last update event, sent with ITEM_INVENTORY_SLOT_CHANGE
        /// after a single split.
        /// </summary>
        private uint currentSelectedIdx;

        private bool _isSplitPanelEnable;
        private List<SplitItemSlotBtn> _splitItemSlotBtns = new List<SplitItemSlotBtn>();
        /// <summary>
        /// Slot button whose level and amount OnSplitSelectedClick separates. It is set by
        /// OnSplitItemBtnClick and reset to slot 0 after every update.
        /// </summary>
        private SplitItemSlotBtn selectedSplitItemSlotBtn;
        private int currentSelectTabIdx;

        /// <summary>
        /// Set when the updated item is a Winter.ItemEntity, and null otherwise. The level list and
        /// the split-by-level action read from it.
        /// </summary>
        private Winter.ItemEntity _itemEntity;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDFULLITEMINFO;
        }

        public UIHudFullItemInfoController()
            : base()
        {
        }


        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<HudFullItemInfoView>();

            item3DModelGroup = m_View.group3DModel;
            // The model group is moved under the NGUI root, so it no longer follows this view's
            // hierarchy. OnUIDestory destroys it separately.
            if (item3DModelGroup != null)
            {
                GameObject root = NGUITools.GetRoot(item3DModelGroup.gameObject);
                item3DModelGroup.transform.parent = root.transform;

                currentModel = m_View.itemModel;
                currentModelLayer = m_View.itemModel.layer;
            }

            // Start in the detail view. _isSplitPanelEnable is false, and ToggleSplitPanel relies
            // on the groups matching that flag.
            m_View.splitItemGroup.SetActive(false);
            m_View.selectSplitItemFrame.SetVisible(false);
            EventDelegate.Add(m_View.BtnOpenSplitPanel.onClick, OnOpenSplitPanelClick);
            EventDelegate.Add(m_View.BtnBackToDetailInfo.onClick, OnBackToDetailClick);
            EventDelegate.Add(m_View.BtnSplitOne.onClick, OnSplitOneClick);
            EventDelegate.Add(m_View.BtnSplitSelected.onClick, OnSplitSelectedClick);
            EventDelegate.Add(m_View.BtnAchievement.onClick, OnAchievementClick);

            EventDelegate.Add(m_View.TabSwitchGroup.OnSelectionChange, OnTabChangeClick);

            // Must run after CreateView, because it clones the view's template slot button.
            initSplitBtns();
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();

            // The tab group is initialised and the labels cleared on every open, so a reopened
            // panel shows no stale item until the next update event.
            m_View.TabSwitchGroup.Init();
            CleanItemInfo();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.ITEM_SLOT_INFO_UPDATE, OnUpdateFullItemInfo);
        }

        protected override void OnUIDestory()
        {
            Destroy(item3DModelGroup);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.ITEM_SLOT_INFO_UPDATE, OnUpdateFullItemInfo);
            base.OnUIDestory();
        }

        /// <summary>
        /// Uses the view's template button as slot 0 and clones it 14 more times into a 5-wide
        /// grid. Each button's OnSelected calls OnSplitItemBtnClick with its own index. For
        /// example, i = 7 gives column 7 % 5 = 2 and row 7 / 5 = 1, so the offset is (160, -95)
        /// from the template.
        /// </summary>
        private void initSplitBtns()
        {
            m_View.splitItemBtn.Init();
            m_View.splitItemBtn.SetVisible(false);
            _splitItemSlotBtns.Add(m_View.splitItemBtn);
            m_View.splitItemBtn.index = 0;
            // The callback is bound by method name, and the index travels as the delegate's first
            // parameter.
            EventDelegate ed = new EventDelegate(this, "OnSplitItemBtnClick");
            ed.parameters[0] = new EventDelegate.Parameter(0);
            m_View.splitItemBtn.OnSelected.Add(ed);

            for (int i = 1; i < SPLIT_ITEM_SLOT_LIST_MAX; ++i)
            {
                SplitItemSlotBtn s = GameObject.Instantiate<SplitItemSlotBtn>(m_View.splitItemBtn);
                s.transform.parent = m_View.splitItemBtn.transform.parent;
                s.transform.localPosition = m_View.splitItemBtn.transform.localPosition + new Vector3((i % 5) * 80, (i / 5) * -95, 0);
                s.name = "splitItemSlotBtn_" + i;
                s.SetVisible(false);
                _splitItemSlotBtns.Add(s);
                s.index = i;
                EventDelegate ed2 = new EventDelegate(this, "OnSplitItemBtnClick");
                ed2.parameters[0] = new EventDelegate.Parameter(i);
                s.OnSelected.Add(ed2);
            }
        }

        /// <summary>
        /// Resets the detail labels to empty, hides the icon and effect icons, and shows "-" as the
        /// price. It is used on open and when an update carries no item.
        /// </summary>
        private void CleanItemInfo()
        {
            m_View.itemTitleLabel.text = string.Empty;
            m_View.itemDetailLabel.text = string.Empty;
            m_View.itemAmountLabel.text = string.Empty;
            m_View.itemPlusInfoTitleLabel.text = string.Empty;
            m_View.itemPlusInfoLabel.text = string.Empty;
            m_View.itemLevelTitleLabel.text = string.Empty;
            m_View.itemLevelListLabel.text = string.Empty;
            m_View.itemIconTexture.SetVisible(false);
            m_View.itemPlusInfoTitle2Label.text = string.Empty;
            m_View.itemPlusInfo2Label.text = string.Empty;
            m_View.iconItemPlus.gameObject.SetActive(false);
            m_View.iconItemPlus2.gameObject.SetActive(false);
            m_View.itemPriceLabel.text = "-";
        }

        /// <summary>
        /// Expects data[0] to be an ItemBase (possibly null) and data[1] a uint slot index.
        /// </summary>
        private void OnUpdateFullItemInfo(params object[] data)
        {
            ItemBase item = (ItemBase)data[0];
            _itemEntity = item as Winter.ItemEntity;
            uint idx = (uint)data[1];

            // Any update returns to the detail view and tab 1, so new info is never hidden behind
            // the split panel or the shop tab.
            if (_isSplitPanelEnable)
            {
                ToggleSplitPanel();
            }
            changeSelectTab(1);
            if (currentSelectedIdx != idx)
            {
                currentSelectedIdx = idx;
            }

            if (item != null)
            {
                if (_itemEntity != null)
                {
                    // Splitting by level only makes sense when the entity has more than one level.
                    m_View.BtnSplitSelected.gameObject.SetActive(_itemEntity.LevelList.Count > 1);
                }

                m_View.itemIconTexture.SetVisible(true);
                m_View.itemTitleLabel.text = item.GetLocalizedName();
                m_View.itemDetailLabel.text = item.GetLocalizedDesc();

                GameObject model = null;
                ToolData toolData = null;
                ItemData itemData = null;
                // Tools take their model from ToolData.ToolRes and show no amount. Other items use
                // the first HoldIDs entry and show "x" plus the count of slot 0.
                if (ItemBase.IsToolID(item.GetDataID()))
                {
                    toolData = Winter.ItemManager.instance.GetToolData((uint)item.GetDataID());
                    model = UIUtils.GetShopModelGameObject(toolData.ToolRes);
                    m_View.itemAmountLabel.text = string.Empty;
                }
                else
                {
                    itemData = Winter.ItemManager.instance.GetItemData((uint)item.GetDataID());
                    model = UIUtils.GetShopModelGameObject(itemData.HoldIDs[0]);
                    m_View.itemAmountLabel.text = "x" + item.GetCount(0).ToString();
                }

                // The new model takes the old model's world position, rotation and local scale.
                // The old model is then destroyed, so exactly one model stays in the container.
                GameObject newModel = GameObject.Instantiate<GameObject>(model, currentModel.transform.position, currentModel.transform.rotation);
                newModel.transform.parent = m_View.modelContainer.transform;
                newModel.transform.localScale = currentModel.transform.localScale;

                UIUtils.SetLayerRecursively(newModel, currentModelLayer);

                if (currentModel != newModel)
                {
                    Destroy(currentModel);
                }

                currentModel = newModel;


                // Cleared before the switch so that effect or level text from the previous item
                // does not remain for types that set fewer fields.
                m_View.itemPlusInfoTitleLabel.text = string.Empty;
                m_View.itemPlusInfoLabel.text = string.Empty;
                m_View.itemLevelTitleLabel.text = string.Empty;
                m_View.itemLevelListLabel.text = string.Empty;
                m_View.itemPlusInfoTitle2Label.text = string.Empty;
                m_View.itemPlusInfo2Label.text = string.Empty;
                m_View.iconItemPlus.gameObject.SetActive(false);
                m_View.iconItemPlus2.gameObject.SetActive(false);

                // Stackable kinds share one branch; only Farming, Animal, Fish and Dish list HP
                // and stamina effects. This branch reads levels and counts through _itemEntity, so
                // the item must be an ItemEntity here. Its level count must not exceed the 15 slot
                // buttons.
                switch (item.GetItemType())
                {
                    case EItemType.EItem_Basic:
                    case EItemType.EItem_Seed:
                    case EItemType.EItem_Farming:
                    case EItemType.EItem_Animal:
                    case EItemType.EItem_Fish:
                    case EItemType.EItem_Dish:
                    case EItemType.EItem_SkillBook:
                        if (item.GetItemType() != EItemType.EItem_Seed &&
                            item.GetItemType() != EItemType.EItem_Basic &&
                            item.GetItemType() != EItemType.EItem_SkillBook)
                        {
                            if (itemData.AddHP > 0)
                            {
                                m_View.itemPlusInfoTitleLabel.text = SolneZa.LocManager.instance.DoLoc("UITXT_ITEM_EFFECT");
                                m_View.iconItemPlus.gameObject.SetActive(true);
                                m_View.itemPlusInfoLabel.text = "+" + itemData.AddHP.ToString() + " HP";
                            }
                            if (itemData.AddStamina > 0)
                            {
                                m_View.itemPlusInfoTitle2Label.text = SolneZa.LocManager.instance.DoLoc("UITXT_ITEM_EFFECT");
                                m_View.iconItemPlus2.gameObject.SetActive(true);
                                // The label was cleared just above, so this yields, for example, "
                                // +20 SP".
                                m_View.itemPlusInfo2Label.text += " +" + itemData.AddStamina.ToString() + " SP";
                            }
                        }
                        m_View.itemLevelTitleLabel.text = SolneZa.LocManager.instance.DoLoc("UITXT_ITEM_QUALITY"); //Quality
                        string levels = string.Empty;
                        if (item.GetItemType() == EItemType.EItem_Fish)
                        {
                            // Fish show a size taken from their first level only; the split slot
                            // buttons below still get every level.
                            levels = UIUtils.GetFishSize(item.GetDataID(), _itemEntity.LevelList[0]);
                        }
                        int levelSlot = 0;
                        // Builds text such as LevelList [1,3] with CountList [2,5] giving "Lv.1x2
                        // Lv.3x5 ". It also fills one slot button per level with level, count and
                        // icon. levelSlot carries over into the next loop, which hides the unused
                        // buttons.
                        for (; levelSlot < _itemEntity.LevelList.Count; ++levelSlot)
                        {
                            if (item.GetItemType() != EItemType.EItem_Fish)
                                levels += "Lv." + _itemEntity.LevelList[levelSlot].ToString() + "x" + _itemEntity.CountList[levelSlot].ToString() + " ";
                            _splitItemSlotBtns[levelSlot].SetVisible(true);
                            _splitItemSlotBtns[levelSlot].setDat(_itemEntity.LevelList[levelSlot], _itemEntity.CountList[levelSlot], item.GetIcon());
                        }
                        for (; levelSlot < _splitItemSlotBtns.Count; ++levelSlot)
                        {
                            _splitItemSlotBtns[levelSlot].SetVisible(false);
                        }
                        m_View.itemLevelListLabel.text = levels;
                        // The split panel is offered only when slot 0 holds more than one unit.
                        m_View.BtnOpenSplitPanel.SetVisible(item.GetCount(0) > 1);
                        break;
                    case EItemType.EItem_Tool:
                        m_View.itemPlusInfoTitleLabel.text = SolneZa.LocManager.instance.DoLoc("UITXT_ITEM_ATTACK_POWER");
                        m_View.itemPlusInfoLabel.text = (toolData.MinStrenth[0].ToString()) + " ~ " + (toolData.MaxStrenth[0].ToString());
                        m_View.itemLevelTitleLabel.text = SolneZa.LocManager.instance.DoLoc("UITXT_ITEM_DURABILITY");
                        // Remaining durability as a whole percentage rounded down. For example, 37
                        // of 40 gives 92.5, which shows as "92%".
                        m_View.itemLevelListLabel.text = System.Math.Floor(100f * ((float)(item as Winter.ToolEntity).Durability / toolData.Durability)) + "%";
                        m_View.BtnOpenSplitPanel.SetVisible(false);
                        break;
                    default:
                        m_View.BtnOpenSplitPanel.SetVisible(false);
                        break;
                }

                m_View.itemPriceLabel.text = item.GetDataBase().PriceForSelling.ToString();
            }
            else
            {
                CleanItemInfo();
            }

            // Moves the selection frame back to the first slot button after every update.
            OnSplitItemBtnClick(0);
        }

        private void OnOpenSplitPanelClick ()
        {
            ToggleSplitPanel();
        }

        private void OnBackToDetailClick ()
        {
            ToggleSplitPanel();
        }

        /// <summary>
        /// Works on the inventory's current selection, not on _itemEntity. It first checks for a
        /// free slot, then splits one unit from the front of the stack into an empty slot. Stacks
        /// of a single unit are left alone.
        /// </summary>
        private void OnSplitOneClick ()
        {
            Player player = GameFacade.CurrentLocalPlayer();
            if (player.GetInventory().IsFull())
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.FULLSCREENMSG,
                    SolneZa.LocManager.instance.DoLoc("WTXT_INVENTORY_FULL"));
                return;
            }

            Winter.ItemEntity oldEntity = player.GetInventory().GetCurrentSelectItem();
            if (oldEntity == null || oldEntity.GetCount(0) == 1)
            {
                return;
            }
            Winter.ItemEntity newEntity = oldEntity.SeperateFromFront(1);
            player.GetInventory().AddItemToEmpty(newEntity);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.ITEM_INVENTORY_SLOT_CHANGE, (int)currentSelectedIdx);

            OnSplitItemBtnClick(0);
        }

        /// <summary>
        /// Separates the selected slot's level and amount from the shown entity. A null result
        /// means nothing was separated, so nothing is added or announced.
        /// </summary>
        private void OnSplitSelectedClick()
        {
            Winter.ItemEntity newEntity = _itemEntity.SeperateLevelCount(selectedSplitItemSlotBtn.getLevel(), selectedSplitItemSlotBtn.getAmount());
            if (newEntity != null)
            {
                Player player = GameFacade.CurrentLocalPlayer();
                player.GetInventory().AddItemToEmpty(newEntity);
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.ITEM_INVENTORY_SLOT_CHANGE, player.GetInventory().CurrentSelect);
            }
        }

        private void OnAchievementClick ()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.NET_SYNC_ACHIEVEMENT_DATA);
        }

        /// <summary>
        /// Flips between the detail group and the split group. The open-split button is hidden
        /// while the split panel is showing.
        /// </summary>
        private void ToggleSplitPanel()
        {
            _isSplitPanelEnable = !_isSplitPanelEnable;
            m_View.itemDetailInfoGroup.SetActive(!_isSplitPanelEnable);
            m_View.splitItemGroup.SetActive(_isSplitPanelEnable);
            m_View.BtnOpenSplitPanel.SetVisible(!_isSplitPanelEnable);
        }

        /// <summary>
        /// Records which pooled button is selected and moves the highlight frame onto it.
        /// </summary>
        private void OnSplitItemBtnClick(int idx)
        {
            selectedSplitItemSlotBtn = _splitItemSlotBtns[idx];
            m_View.selectSplitItemFrame.SetVisible(selectedSplitItemSlotBtn != null);
            m_View.selectSplitItemFrame.transform.localPosition = selectedSplitItemSlotBtn.transform.localPosition;
        }

        private void OnTabChangeClick()
        {
            changeSelectTab(m_View.TabSwitchGroup.getSelectedIdx());
        }

        /// <summary>
        /// Does nothing when the index is unchanged. Otherwise it syncs the tab group if the change
        /// came from code. Tab 0 hides the detail container and asks for the shop object to be
        /// shown; tab 1 does the reverse. Other indexes are stored with no visible change.
        /// </summary>
        private void changeSelectTab(int idx)
        {
            if (currentSelectTabIdx != idx)
            {
                currentSelectTabIdx = idx;

                if (currentSelectTabIdx != m_View.TabSwitchGroup.getSelectedIdx())
                {
                    m_View.TabSwitchGroup.setSelectedIdx(currentSelectTabIdx, false);
                }

                switch (currentSelectTabIdx)
                {
                    case 0:
                        m_View.container.SetVisible(false);
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.SHOPOBJECT_SHOW, true);
                        break;

                    case 1:
                        m_View.container.SetVisible(true);
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.SHOPOBJECT_SHOW, false);
                        break;
                }
            }
        }
    }
}
