/*
 * Drives an in-game shop panel. On open it fills a scrolling grid with buyable items for the plant
 * category, selects the first row and shows the player's gold. It then listens for gold changes,
 * category changes and house-expansion events through the game event dispatcher. Category events
 * rebuild the list through AddShopData and RefreshList, which reuse existing grid rows and hide
 * the extra ones. Selecting a row updates the detail view and enables the buy-one and buy-five
 * buttons from gold, level and stackability. A house-upgrade mode lets the farm owner pick the
 * house or the barn, a floor and a room, and shows that room's unlock price; it shares
 * currentFloor, currentRoom and isUnlockMyHouse across its handlers.
 */
using System;
using System.Collections.Generic;
using Winter;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// OnUIInit does the one-time wiring, and OnUIOpen and OnUIDestory register and unregister the
    /// dispatcher events, so the view and arrays built in OnUIInit must exist before OnUIOpen runs.
    /// </summary>
    public class UIHudShopController : UIBaseController 
    {
        /// <summary>
        /// Created once in OnUIInit; every widget, button and label is reached through it.
        /// </summary>
        private HudShopViewElement m_View;  
        /// <summary>
        /// Loaded once in OnUIInit and instantiated by RefreshList only when the grid has fewer
        /// child rows than there are items.
        /// </summary>
        protected UnityEngine.GameObject m_objectItemPrefabRes;
        /// <summary>
        /// Rows for the category now shown, cleared and refilled by AddShopData; index 0 is
        /// selected automatically on open and on each category change.
        /// </summary>
        private List<UIHudShopDataItem> m_lstShopItems = new List<UIHudShopDataItem>();  
        /// <summary>
        /// Null until the first selection; refreshPurchaseBtn does nothing while it is null.
        /// </summary>
        private UIHudShopDataItem currentSelectedItem;
        /// <summary>
        /// Cached by getPlayer. RefreshList and both room-unlock refreshes read this field
        /// directly, so they rely on an earlier getPlayer call, such as those made in AddShopData
        /// or for the gold label in OnUIOpen.
        /// </summary>
        private Player _currentPlayer;
        /// <summary>
        /// OnShopCategoryChange ignores events while this is false; OnUIOpen clears it at its start
        /// and sets it at its end.
        /// </summary>
        private bool _isUIinited;

        /// <summary>
        /// Played on every row selection, including the automatic ones.
        /// </summary>
        private readonly ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;

        /// <summary>
        /// Read fresh from the cached player each time, so labels and button checks see the current
        /// gold.
        /// </summary>
        int PlayertGold 
        {
            get
            {
                return getPlayer().Gold;
            }
        }

        /// <summary>
        /// Compared with an item's Level in refreshPurchaseBtn.
        /// </summary>
        int PlayerLevel 
        {
            get
            {
                return getPlayer().PlayerLevel;
            }
        }

        #region UIbase

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDSHOP;
        }

        /// <summary>
        /// Each array lists the item types one EShopCategory maps to in OnShopCategoryChange; the
        /// house-upgrade category has no array because it shows no item list.
        /// </summary>
        EItemType[] category_plant;
        EItemType[] category_animal;
        EItemType[] category_resource;
        EItemType[] category_furniture;
        EItemType[] category_houseavatar;
        protected override void OnUIInit() 
        {
            base.OnUIInit();  
            m_View = CreateView<HudShopViewElement>();

            category_plant = new EItemType[] { EItemType.EItem_Seed, 
                                               EItemType.EItem_Fertilizer};
            category_animal = new EItemType[] { EItemType.EItem_Egg};
            category_resource = new EItemType[] { EItemType.EItem_Basic, 
                                                  EItemType.EItem_SkillBook, 
                                                  EItemType.EItem_Tool, 
                                                  EItemType.EItem_Farming, 
                                                  EItemType.EItem_Fish, 
                                                  EItemType.EItem_Animal, 
                                                  EItemType.EItem_Dish, 
                                                  EItemType.EItem_SpecialRes 
                                                  };
            category_furniture = new EItemType[] { EItemType.EItem_Furniture};
            category_houseavatar = new EItemType[] { EItemType.EItem_Building, 
                                                      EItemType.EItem_WallPaper
                                                    };

            // The order of these adds fixes each button's index: btnUnLock0 to btnUnLock3 become 0
            // to 3, the room numbers used by OnUnlockRoomBtnClick and refreshMyHouseUnlockStatus.
            unlockRoomBtns.Add(m_View.btnUnLock0);
            unlockRoomBtns.Add(m_View.btnUnLock1);
            unlockRoomBtns.Add(m_View.btnUnLock2);
            unlockRoomBtns.Add(m_View.btnUnLock3);

            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(m_View.ItemListScrollView);
            // The row prefab is fetched once here and reused for every row RefreshList has to
            // create.
            m_objectItemPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDSHOP_LISTITEM, false) as UnityEngine.GameObject;

            EventDelegate.Add(m_View.BtnPurchase.onClick, this.OnPurchaseBtnClick);
            EventDelegate.Add(m_View.BtnPurchase5.onClick, this.OnPurchase5BtnClick);
            EventDelegate.Add(m_View.btnClose.onClick, this.OnCloseBtnClick);
            EventDelegate.Add(m_View.RightRadioGroup.OnSelectionChange, this.OnRightRadioGroupChanged);
            EventDelegate.Add(m_View.btnMyHouse.onClick, this.OnUpGradeMyHouseClick);
            EventDelegate.Add(m_View.btnBarn.onClick, this.OnUpGradeBarnClick);
            EventDelegate.Add(m_View.floorChoosen.OnSelectionChange, this.OnFloorChange);
            EventDelegate.Add(m_View.BtnUnlockMyHouseRoom.onClick, this.OnUnlockRoomPurchaseClick);
            EventDelegate.Add(m_View.BtnBackToHouseChoose.onClick, this.OnBackToHouseChoosenClick);


            // Binds a separate delegate per button with its index as the argument, so clicking
            // btnUnLock2 calls OnUnlockRoomBtnClick(2); the bound of 3 matches the four buttons
            // added above.
            for (int i = 0; i <= 3; i++)
            {
                EventDelegate ed = new EventDelegate(this, "OnUnlockRoomBtnClick");
                ed.parameters[0] = new EventDelegate.Parameter(i);
                unlockRoomBtns[i].onClick.Add(ed);
            }

            // The barn has two fixed buttons: the left one selects room 2 and the right one room
            // 1.
            EventDelegate.Add(m_View.btnUnLock0_barn.onClick, this.OnUnlockLeftBarnRoomBtnClick);
            EventDelegate.Add(m_View.btnUnLock1_barn.onClick, this.OnUnlockRightBarnRoomBtnClick);

        }

        /// <summary>
        /// Each open resets the panel to the plant category, with the item list visible and the
        /// upgrade group hidden.
        /// </summary>
        protected override void OnUIOpen() 
        {
            _isUIinited = false;
            base.OnUIOpen();

            m_View.floorChoosen.Init();
            m_View.CleanDetailInfo();
            AddShopData(category_plant);
            RefreshList();
            m_View.RightRadioGroup.Init();


            m_View.houseUpgradeGroup.SetActive(false);
            // An empty plant list leaves nothing selected, and refreshPurchaseBtn then leaves the
            // buttons as they were.
            if (m_lstShopItems.Count > 0)
            {
                OnItemLineClick(m_lstShopItems[0]);
            }




            m_View.LabelMyMoney.text = PlayertGold.ToString();
            refreshPurchaseBtn();

            Player localPlayer = GameFacade.CurrentLocalPlayer();
            // The house-upgrade category button is shown only to the farm's owner.
            m_View.categoryBtn_houseUpgrade.SetVisible(FarmManager.instance.IsFarmOwner(localPlayer));

            m_View.OnUIOpen();

            // Registered on every open and removed in OnUIDestory.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.SHOP_CATEGORY_CHANGE, OnShopCategoryChange);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.HOUSE_EXPAND_COMPLETE, OnRoomUnlockStatusChange);

            _isUIinited = true;
        }

        protected override void OnUIDestory() 
        {
            base.OnUIDestory();
            m_View.DestoryMe();
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.SHOP_CATEGORY_CHANGE, OnShopCategoryChange);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.HOUSE_EXPAND_COMPLETE, OnRoomUnlockStatusChange);
        }
        #endregion

        #region Shopdata hanlde
        /// <summary>
        /// Replaces m_lstShopItems with the sorted items of the given types, skipping any priced 0
        /// or locked for the player. For example, a seed priced 10 with MaxFoldCount 99 becomes a
        /// foldable row, and a tool is never foldable.
        /// </summary>
        private void AddShopData(EItemType[] categoryTypes) 
        {
            List<ItemDataBase> lstData = ShopManager.Instance.GetItemDataBaseListWithSort(categoryTypes);
            string itemName = string.Empty;         

            m_lstShopItems.Clear();
            bool isAbleToFold = false;
            for (int i = 0; i < lstData.Count; i++) 
            {
                ItemDataBase item = lstData[i];

                // Only non-tool items are cast to ItemData to read MaxFoldCount; a fold count
                // above 1 is what later allows the buy-five button.
                if(!ItemBase.IsToolID(item.ID))
                {
                    isAbleToFold = ((ItemData)item).MaxFoldCount > 1;
                }
                else 
                {
                    isAbleToFold = false;
                }

                if(item != null) 
                {
                    // A buying price of 0 keeps the item out of the shop list.
                    if(item.PriceForBuying == 0) 
                    {
                        continue;
                    }

                    if(ShopManager.Instance.IsItemLocked(getPlayer(), item))
                    {
                        continue;
                    }

                    itemName = item.GetLocalizedName();
                }

                // itemName carries over between iterations and is set only when the item is
                // non-null.
                UIHudShopDataItem shopItem = new UIHudShopDataItem {
                    data = item,
                    isFoldAble = isAbleToFold,
                    itemName = itemName,

                    iconName = item.Icon
                };
                m_lstShopItems.Add(shopItem);
            }
        }

        /// <summary>
        /// Binds row i to grid child i, reusing children and creating new ones only as needed. For
        /// example, 12 items on a grid with 8 children reuse 8 and add 4; a later list of 5 then
        /// hides children 5 to 11.
        /// </summary>
        private void RefreshList()
        {
            for (int i = 0; i < m_lstShopItems.Count; i++)
			{
                UIHudShopDataItem data = m_lstShopItems[i];
				
                UnityEngine.GameObject itemGO = null;

                if(i < m_View.Grid.gameObject.transform.childCount) 
                {
                    itemGO = m_View.Grid.gameObject.transform.GetChild(i).gameObject;                    
                    itemGO.SetActive(true);
                }
                else 
                {
                    itemGO = NGUITools.AddChild(m_View.Grid.gameObject, m_objectItemPrefabRes);
                }
                  
                data.itemGO = itemGO;

                data.SetupItem(m_View.Grid);
                // Shows each row's lock state from the cached player's level.
                data.setLockStatus(_currentPlayer.PlayerLevel);
                // The row's previous OnItemLineClick handler is removed before the new one is
                // added, so a reused row carries exactly one handler for its current item.
                EventDelegate ed = new EventDelegate(this, "OnItemLineClick");
                // The row's own data is the argument, so a click selects that exact item.
                ed.parameters[0] = new EventDelegate.Parameter(data);
                List<EventDelegate> rowClick = data.itemGO.GetComponentInChildren<UIButton>().onClick;
                rowClick.RemoveAll(d => d != null && d.target == this && d.methodName == "OnItemLineClick");
                rowClick.Add(ed);

			}

            // Lays the grid out four rows per line.
            m_View.Grid.maxPerLine = 4; 
            // Children past the item count belong to an earlier, longer list and are hidden
            // instead of destroyed, so later refreshes can reuse them.
            for (int i = m_lstShopItems.Count; i < m_View.Grid.gameObject.transform.childCount; ++ i)
            {
                m_View.Grid.gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }

            // Repositions after the grid's children are shown or hidden, so the scroll view
            // matches the new row count.
            m_View.ItemListScrollView.RepositionGrid(m_View.Grid);
        }

        /// <summary>
        /// data[0] carries the EShopCategory. Every item category rebuilds the list and shows it,
        /// and the upgrade category swaps the list and buy buttons for the upgrade group.
        /// </summary>
        private void OnShopCategoryChange(params object[] data)
        {
            if (_isUIinited)
            {
                EShopCategory category = (EShopCategory)data[0];

                switch (category)
                {
                    case EShopCategory.EShop_Plant:
                        AddShopData(category_plant);
                        RefreshList();
                        break;
                    case EShopCategory.EShop_Animal:
                        AddShopData(category_animal);
                        RefreshList();
                        break;
                    case EShopCategory.EShop_Resource:
                        AddShopData(category_resource);
                        RefreshList();
                        break;
                    case EShopCategory.EShop_Furniture:
                        AddShopData(category_furniture);
                        RefreshList();
                        break;
                    case EShopCategory.EShop_HouseAvatar:
                        AddShopData(category_houseavatar);
                        RefreshList();
                        break;
                    // The list is not rebuilt here, so m_lstShopItems keeps the previous
                    // category's rows and selectItemByIdx(0) below still selects its first row.
                    case EShopCategory.EShop_HouseUpgrade:
                        break;
                    default:
                        break;
                }

                bool isUpgradeCategory = (category == EShopCategory.EShop_HouseUpgrade);
                m_View.ItemListScrollView.gameObject.SetActive(!isUpgradeCategory);
                m_View.ItemListScrollBar.gameObject.SetActive(!isUpgradeCategory);
                m_View.BtnPurchase.gameObject.SetActive(!isUpgradeCategory);
                m_View.BtnPurchase5.gameObject.SetActive(!isUpgradeCategory);

                m_View.houseUpgradeGroup.SetActive(isUpgradeCategory);

                // Entering upgrade mode always starts at the building chooser, with room selection
                // and the back button hidden.
                if (isUpgradeCategory)
                {
                    m_View.buildingChoosenGroup.SetActive(true);
                    m_View.purchaseUnlockGroup.SetActive(false);
                    m_View.BtnBackToHouseChoose.gameObject.SetActive(false);
                    m_View.roomSelectionGroup_myhouse.SetActive(false);
                    m_View.roomSelectionGroup_barn.SetActive(false);
                }

                selectItemByIdx(0);
            }
        }

        #endregion

        #region button events
        /// <summary>
        /// data[1] is the player whose gold changed; the label and buttons refresh only when that
        /// player is the cached one.
        /// </summary>
        private void OnPlayerGoldChange(params object[] data) 
        {
            Player p = (Player)data[1];
            if(p == this.getPlayer())
            {
                m_View.LabelMyMoney.text = PlayertGold.ToString();
                refreshPurchaseBtn();
            }
        }

        /// <summary>
        /// Enables the buttons from gold, level and stackability. With price 30, gold 100 and the
        /// level reached, buy-one is enabled but buy-five needs 150 and stays disabled.
        /// </summary>
        private void refreshPurchaseBtn()
        {
            if (currentSelectedItem != null)
            {
                bool hasEnoughGold = PlayertGold >= currentSelectedItem.data.PriceForBuying;
                bool levelReached = PlayerLevel >= currentSelectedItem.data.Level;
                bool canBuy = hasEnoughGold && levelReached;
                m_View.BtnPurchase.isEnabled = canBuy;
                hasEnoughGold = PlayertGold >= 5 * currentSelectedItem.data.PriceForBuying;
                canBuy = hasEnoughGold && levelReached && currentSelectedItem.isFoldAble; //单个物品不能批量买五个 
                m_View.BtnPurchase5.isEnabled = canBuy;
            }
        }

        /// <summary>
        /// Indexes outside the list, as with an empty category, select nothing.
        /// </summary>
        private void selectItemByIdx(int idx)
        {
            if (idx >= 0 && idx < m_lstShopItems.Count)
            {
                OnItemLineClick(m_lstShopItems[idx]);
            }
        }

        /// <summary>
        /// Clears the highlight on the previous row before highlighting the new one, so only one
        /// row appears selected, then refreshes the buttons and the detail panel.
        /// </summary>
        void OnItemLineClick(UIHudShopDataItem item)
        {
            AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID, 1f);
            if(currentSelectedItem != null)
            {
                currentSelectedItem.setSelected(false);
            }
            currentSelectedItem = item;
            currentSelectedItem.setSelected(true);
            refreshPurchaseBtn();

            m_View.RefreshCurrentItemInfo(currentSelectedItem.data);
        }

        /// <summary>
        /// Buys one unit of the selected item; the gold label updates later through the gold-change
        /// event.
        /// </summary>
        void OnPurchaseBtnClick()
        {
            if(currentSelectedItem != null)
            {
                ShopManager.Instance.BuyItemBase(currentSelectedItem.data.ID, 1);
            }
        }

        /// <summary>
        /// Buys five units of the selected item in one call.
        /// </summary>
        void OnPurchase5BtnClick()
        {
            ShopManager.Instance.BuyItemBase((currentSelectedItem.data.ID), 5);
        }

        /// <summary>
        /// Fetches the local player on first use and returns the cached reference after that.
        /// </summary>
        private Player getPlayer()
        {
            if(_currentPlayer == null)
            {
                _currentPlayer = GameFacade.CurrentLocalPlayer();
            }
            return _currentPlayer;
        }

        void OnRightRadioGroupChanged()
        {
            changeSelectInventoryTab(m_View.RightRadioGroup.getSelectedIdx());
        }

        /// <summary>
        /// 此方法只处理不同tab逻辑的差异性
        /// </summary>
        private void changeSelectInventoryTab(int idx)
        {
            // Tab 0 toggles the mini inventory with no arguments and shows the info panel; tab 1
            // and any other index pass EShopMode and hide it.
            switch(idx)
            {
                case 0:	
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleMinInventory, new object[]{});
                    
                    m_View.infoGroupPanel.SetVisible(true);
                    break;

                case 1:

                default:
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleMinInventory, new object[]{EFullInventoryStyle.EShopMode});

                    m_View.infoGroupPanel.SetVisible(false);
                    break;
            }
            
        }

        /// <summary>
        /// The shop is closed by dispatching ToggleShop, not by closing itself.
        /// </summary>
        private void OnCloseBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleShop, new object[]{});
        }
        #endregion

        #region HouseUpgrade
        /// <summary>
        /// isUnlockMyHouse decides whether OnUnlockRoomPurchaseClick and OnRoomUnlockStatusChange
        /// work on the house or the barn.
        /// </summary>
        void OnUpGradeMyHouseClick() 
        {
            isUnlockMyHouse = true;
            m_View.buildingChoosenGroup.SetActive(false);
            m_View.roomSelectionGroup_myhouse.SetActive(true);
            m_View.roomSelectionGroup_barn.SetActive(false);
            m_View.purchaseUnlockGroup.SetActive(true);
            m_View.BtnBackToHouseChoose.gameObject.SetActive(true);

            refreshMyHouseUnlockStatus();
        }

        void OnUpGradeBarnClick() 
        {
            isUnlockMyHouse = false;
            m_View.buildingChoosenGroup.SetActive(false);
            m_View.roomSelectionGroup_myhouse.SetActive(false);
            m_View.roomSelectionGroup_barn.SetActive(true);
            m_View.purchaseUnlockGroup.SetActive(true);
            m_View.BtnBackToHouseChoose.gameObject.SetActive(true);
            refreshBarnUnlockStatus();
        }

        void OnBackToHouseChoosenClick()
        {
            m_View.buildingChoosenGroup.SetActive(true);
            m_View.purchaseUnlockGroup.SetActive(false);
            m_View.BtnBackToHouseChoose.gameObject.SetActive(false);
            m_View.roomSelectionGroup_myhouse.SetActive(false);
            m_View.roomSelectionGroup_barn.SetActive(false);
        }

        void OnUnlockRoomPurchaseClick() 
        {
            // HouseList[0] is used as the house and HouseList[1] as the barn.
            House h = null;
            if(isUnlockMyHouse) 
            {
                h = FarmManager.instance.HouseList[0];
            }
            else 
            {
                h = FarmManager.instance.HouseList[1];
            }

            // currentFloor and currentRoom come from the floor and room handlers; for the barn,
            // currentRoom is 1 or 2.
            FarmManager.instance.EnableHouseRoom(h.BuildingID, currentFloor, currentRoom);
        }

        int currentFloor;
        int currentRoom;
        void OnFloorChange() 
        {
            // The selected floor index is shifted down by one, so selection index 1 gives floor 0.
            currentFloor = m_View.floorChoosen.getSelectedIdx() - 1;
            refreshMyHouseUnlockStatus();
        }

        void OnUnlockRoomBtnClick(int idx)
        {
            currentRoom = idx;
            refreshMyHouseUnlockStatus();
        }

        /// <summary>
        /// The left barn button selects room 2, matching the arrow placement in
        /// refreshBarnUnlockStatus.
        /// </summary>
        void OnUnlockLeftBarnRoomBtnClick()
        {
            currentRoom = 2;
            refreshBarnUnlockStatus();
        }

        void OnUnlockRightBarnRoomBtnClick()
        {
            currentRoom = 1;
            refreshBarnUnlockStatus();
        }

        List<UIButton> unlockRoomBtns = new List<UIButton>();
        bool isUnlockMyHouse = true;
        /// <summary>
        /// Room 0 of a floor gates the rest. If it is not enabled, the sprites for rooms 1 to 3 are
        /// hidden, the arrow is hidden, the tip is shown and currentRoom is forced to 0. Otherwise
        /// each button's sprite shows only while its room is still locked.
        /// </summary>
        void refreshMyHouseUnlockStatus()
        {
            bool isFloorAbleToUnlock = FarmManager.instance.IsHomeRoomEnabled(currentFloor, 0);
            for (int i = 0; i <= 3; ++i)
            {
                unlockRoomBtns[i].GetComponentInChildren<UISprite>().enabled = !FarmManager.instance.IsHomeRoomEnabled(currentFloor, i);
                if (i != 0 && !isFloorAbleToUnlock) 
                {
                    unlockRoomBtns[i].GetComponentInChildren<UISprite>().enabled = false;
                }
            }

            m_View.selectedRoomArrow.gameObject.SetActive(isFloorAbleToUnlock);

            if (!isFloorAbleToUnlock) 
            {
                currentRoom = 0;
            }

            m_View.unlockFloorFirstTip.SetActive(!isFloorAbleToUnlock);

            m_View.unlockPriceLabel.text = FarmManager.instance.GetHomeRoomPrice(currentFloor, currentRoom).ToString();

            // Places the arrow 40 units above the selected room's button.
            m_View.selectedRoomArrow.transform.localPosition = unlockRoomBtns[currentRoom].transform.localPosition + new Vector3(0, 40, 0);


            int price = FarmManager.instance.GetHomeRoomPrice(currentFloor, currentRoom);
            bool unlocked = FarmManager.instance.IsHomeRoomEnabled(currentFloor, currentRoom);
            if (unlocked)
            {
                m_View.unlockPriceLabel.text = "-";
            }
            else
            {
                m_View.unlockPriceLabel.text = price.ToString();
            }

            // Enabled only for a locked room the player can afford: with price 500, gold 499
            // disables it and gold 500 enables it.
            m_View.BtnUnlockMyHouseRoom.isEnabled = !unlocked && !(_currentPlayer.Gold < price);
        }

        /// <summary>
        /// Called on HOUSE_EXPAND_COMPLETE; refreshes whichever building the player last chose.
        /// </summary>
        void OnRoomUnlockStatusChange(params object[] data)
        {
            if (isUnlockMyHouse)
            {
                refreshMyHouseUnlockStatus();
            }
            else 
            {
                refreshBarnUnlockStatus();
            }
        }

        /// <summary>
        /// The barn uses only rooms 1 and 2, so a room 0 or 3 left over from the house view is
        /// mapped to room 2 before the arrow and price are set.
        /// </summary>
        void refreshBarnUnlockStatus()
        {
            bool isRoom2Unlocked = FarmManager.instance.IsBarnRoomEnabled(2);
            bool isRoom1Unlocked = FarmManager.instance.IsBarnRoomEnabled(1);

            m_View.btnUnLock0_barn.GetComponentInChildren<UISprite>().enabled = !isRoom2Unlocked;
            m_View.btnUnLock1_barn.GetComponentInChildren<UISprite>().enabled = !isRoom1Unlocked;

            // The arrow shows while at least one of the two barn rooms is still locked.
            m_View.selectedRoomArrow_barn.gameObject.SetActive((!isRoom2Unlocked) || (!isRoom1Unlocked));

            if (currentRoom == 0 || currentRoom == 3)
            {
                currentRoom = 2;
            }
            if (currentRoom==2) 
            {
                m_View.selectedRoomArrow_barn.transform.localPosition = m_View.btnUnLock0_barn.transform.localPosition + new Vector3(0, 40, 0);
            }
            else 
            {
                m_View.selectedRoomArrow_barn.transform.localPosition = m_View.btnUnLock1_barn.transform.localPosition + new Vector3(0, 40, 0);
            }

            int price = FarmManager.instance.GetBarnRoomPrice(currentRoom);
            bool unlocked = FarmManager.instance.IsBarnRoomEnabled(currentRoom);
            if (unlocked)
            {
                m_View.unlockPriceLabel.text = "-";
            }
            else
            {
                m_View.unlockPriceLabel.text = price.ToString();
            }
            Debug.Log("=[=================" + unlocked + "//" + _currentPlayer.Gold + "//" + price);
            // Same rule as for the house: the button is enabled only when the chosen barn room is
            // locked and gold covers its price.
            m_View.BtnUnlockMyHouseRoom.isEnabled = !unlocked && !(_currentPlayer.Gold < price);
        }


        #endregion
    }
}
