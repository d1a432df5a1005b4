/*
 * Drives the stall screen, where the local player either runs a shop on a storage furniture box or
 * browses another player's shop. After the screen opens, InitSellerUI or InitBuyerUI must run.
 * They set the shared static box and shop info, rebuild visibility through InitializeView, build
 * the 4×3 slot grid and fill it from the box. When the owner's shop has expired, the grid is
 * filled from the shop's inventory backup instead. Game events registered in OnUIOpen keep the
 * view current, and a coroutine polls messages every six seconds while a shop is set. Button
 * handlers forward trades, prices and messages to MarketManager, and box or player changes are
 * pushed to the server through SaveLoadManager.
 */
using System.Collections;
using System.Collections.Generic;
using SolneZa;
using UnityEngine;
using DG.Tweening;
using Winter;
using System.Text;

namespace COW
{
    class UIHudStallController : UIBaseController
    {
        /// <summary>
        /// Horizontal distance between neighbouring stall slots in local UI units. It is added once
        /// per column when createSlotInsts lays out the grid.
        /// </summary>
        private static uint GAP_SLOT_X = 131;
        /// <summary>
        /// Vertical distance between slot rows. createSlotInsts subtracts it per row, so each later
        /// row sits lower than the one before.
        /// </summary>
        private static uint GAP_SLOT_Y = 144;
        /// <summary>
        /// Columns per row. Together with COUNT_SLOT_Y this gives 4 × 3 = 12 slots, numbered row by
        /// row from 0 to 11.
        /// </summary>
        private static uint COUNT_SLOT_X = 4;
        private static uint COUNT_SLOT_Y = 3;

        /// <summary>
        /// Static, so every instance and every handler here reads the same box. InitSellerUI and
        /// InitBuyerUI set it, and most handlers dereference it without a null check.
        /// </summary>
        public static FurnitureHolder CURRENT_FURNITURE_BOX;
        /// <summary>
        /// Shop data for the current box. It may be null for a seller before a shop exists.
        /// OnShopInfoChanged replaces it when fresh data arrives for the same box.
        /// </summary>
        public static ShopInfo CURRENT_SHOP_INFO;

        /// <summary>
        /// Set by any storage-box change event. OnUIDestory pushes player and box data to the
        /// server only when this is set. OnStopStallBtnClick clears it after its own push.
        /// </summary>
        bool FurnitureBoxChangeEverHappended = false;
        bool mIsSeller = false;
        /// <summary>
        /// Starts true here, but OnUIOpen sets it to false before any view setup. True means the
        /// owner is arranging goods with the inventory panel shown, rather than selling.
        /// </summary>
        bool _IsInEditMode = true;

        public bool IsSeller
        {
            get { return mIsSeller; }
            set { mIsSeller = value; }
        }

        Player m_LocalPlayer = null;

        /// <summary>
        /// View holding every widget this controller shows or hides. It is created once in
        /// OnUIInit.
        /// </summary>
        HudStallView m_View;
        /// <summary>
        /// Slot widgets in slot-index order, so entry i is the slot with slotIdx i. Item arrays and
        /// the Prices list are indexed the same way.
        /// </summary>
        List<UIStallItemSlot> m_stallSlotInsts = new List<UIStallItemSlot>();

        /// <summary>
        /// Slot last clicked. OnSlotBtnClick uses it to clear the old highlight, and the price and
        /// purchase buttons act on it.
        /// </summary>
        UIStallItemSlot currentSelectSlotInst = null;

        bool IsInEditMode 
        {
            get {
                return _IsInEditMode;
            }
            set {
                _IsInEditMode = value;
            }
        }

        /// <summary>
        /// Resource identifier used to load this screen.
        /// </summary>
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDSTALL;
        }

        #region UI Events
        /// <summary>
        /// Creates the view and wires every button once. btnClose and BtnLeave both run
        /// OnCloseBtnClick, and the large and small leave-message buttons share one handler.
        /// </summary>
        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = this.CreateView<HudStallView>();

            EventDelegate.Add(m_View.btnClose.onClick, new EventDelegate.Callback(OnCloseBtnClick));

            EventDelegate.Add(m_View.BtnLeaveMsg.onClick, new EventDelegate.Callback(OnLeaveMsgBtnClick));
            EventDelegate.Add(m_View.BtnLeaveMsg_small.onClick, new EventDelegate.Callback(OnLeaveMsgBtnClick));
            EventDelegate.Add(m_View.BtnDelMsg.onClick, new EventDelegate.Callback(OnDelMsgBtnClick));
            EventDelegate.Add(m_View.BtnModifyTitle.onClick, new EventDelegate.Callback(OnRenameShopClick));

            EventDelegate.Add(m_View.BtnToggleInventory.onClick, new EventDelegate.Callback(OnToggleInvenotryBtnClick));
            EventDelegate.Add(m_View.BtnSetup.onClick, new EventDelegate.Callback(OnSetupBtnClick));
            EventDelegate.Add(m_View.BtnLeave.onClick, new EventDelegate.Callback(OnCloseBtnClick));

            EventDelegate.Add(m_View.BtnPurchase.onClick, new EventDelegate.Callback(OnPurchaseBtnClick));
            EventDelegate.Add(m_View.BtnSetPriceDecrease.onClick, new EventDelegate.Callback(OnSetPriceDecreaseBtnClick));
            EventDelegate.Add(m_View.BtnSetPriceIncrease.onClick, new EventDelegate.Callback(OnSetPriceIncreaseBtnClick));
            EventDelegate.Add(m_View.BtnTakeBack.onClick, new EventDelegate.Callback(OnTakebackBtnClick));

            EventDelegate.Add(m_View.BtnStopStall.onClick, new EventDelegate.Callback(OnStopStallBtnClick));
        }

        /// <summary>
        /// Runs on every open. It clears old chat text and forces edit mode off. It also subscribes
        /// to the events this screen reacts to; OnUIDestory removes the same five. The local player
        /// is cached only on the first open. The message poller is restarted and its enumerator
        /// kept so it can be stopped later.
        /// </summary>
        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            m_View.chatAreaTextList.Clear();

            IsInEditMode = false;

            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.RECEIVED_SHOP_INFO, OnShopInfoChanged);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.STORAGE_BOX_DATA_CHANGED, OnStorageboxDataChange);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.MESSAGE_BOARD_NOTICE_OBTAIN, OnStallMessageReceived);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.SHOP_OPEN_SYNC_NTF, OnShopOpenChange);

            if (m_LocalPlayer == null)
            {
                m_LocalPlayer = GameFacade.CurrentLocalPlayer();
            }

            CleanItemInfo();
            UpdateMsgEnumerator = GetMessagesCoroutine();
            StartCoroutine(UpdateMsgEnumerator);
        }
        /// <summary>
        /// Handles the gold event, whose second argument is the player whose gold changed. The
        /// label is refreshed only for the cached local player.
        /// </summary>
        void OnPlayerGoldChange(params object[] data) {
            Player player = (Player)data[1];
            if (player == m_LocalPlayer) {
                m_View.LabelMyMoney.text = m_LocalPlayer.Gold.ToString();
            }
        }

        /// <summary>
        /// Stops the message poller and unsubscribes the handlers added in OnUIOpen. If the box
        /// changed while the screen was up and no stop-stall push has happened since, player and
        /// box are saved to the server.
        /// </summary>
        protected override void OnUIDestory()
        {
            StopCoroutine(UpdateMsgEnumerator);
            base.OnUIDestory();
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.RECEIVED_SHOP_INFO, OnShopInfoChanged);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.STORAGE_BOX_DATA_CHANGED, OnStorageboxDataChange);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.MESSAGE_BOARD_NOTICE_OBTAIN, OnStallMessageReceived);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.SHOP_OPEN_SYNC_NTF, OnShopOpenChange);
            if (FurnitureBoxChangeEverHappended)
            {
                SaveLoadManager.instance.PushPlayerInfo2Server(m_LocalPlayer);
                SaveLoadManager.instance.PushStorageBox2Server(CURRENT_FURNITURE_BOX);
            }
        }
        #endregion

        #region UIMethodPublic

        /// <summary>
        /// Opens the owner's view of a box. With no shop yet and outside the big market, a shop is
        /// started at once with an empty name; its data is expected to arrive later through
        /// OnShopInfoChanged. The slot grid is built only when shop info is already present.
        /// </summary>
        public void InitSellerUI(FurnitureHolder furniture, ShopInfo shopInfo)
        {
            mIsSeller = true;
            CURRENT_FURNITURE_BOX = furniture;
            CURRENT_SHOP_INFO = shopInfo;
            if (CURRENT_SHOP_INFO == null && !FarmManager.instance.IsInBigMarket())
            {
                MarketManager.instance.StartShop(CURRENT_FURNITURE_BOX.GlobalUniqueID, string.Empty);
            }
            InitializeView();
            if (CURRENT_SHOP_INFO != null)
            {
                createSlotInsts();
                refreshItemDat();
                // InitializeView has just derived edit mode from the shop. If the mode still
                // equals the open flag, the toggle runs to flip it, which also calls ShopOpen and
                // pushes data. For example, an expired shop that reports itself open has edit mode
                // true, so it gets toggled.
                if (IsShopOwner && IsInEditMode == CURRENT_SHOP_INFO.IsOpen)
                {
                    OnToggleInvenotryBtnClick();
                }
            }
        }

        /// <summary>
        /// Opens a visitor's view. Shop info is looked up by box ID. Without it, an error is logged
        /// and the screen is left unbuilt.
        /// </summary>
        public void InitBuyerUI(FurnitureHolder furniture)
        {
            mIsSeller = false;
            CURRENT_FURNITURE_BOX = furniture;
            CURRENT_SHOP_INFO = MarketManager.instance.GetShopInfoByBox(furniture.GlobalUniqueID);
            if (CURRENT_SHOP_INFO == null)
            {
                BSLog.GeneralError("[InitBuyerUI]wrong buyer ui");
                return;
            }

            InitializeView();
            createSlotInsts();
            refreshItemDat();
        }
        #endregion

        /// <summary>
        /// Builds the 12 slots. The template slot from the view becomes slot 0 in place, and the
        /// other 11 are clones laid out from its local position. For example, slot 5 (row 1, column
        /// 1) lands at template x + 131 and template y − 144. Click, drag and drop delegates are
        /// attached per slot. Drag handlers are wired only if the local player owns the shop at the
        /// time this runs.
        /// </summary>
        void createSlotInsts()
        {
            Vector3 beginpos = m_View.stallSlotInst.transform.localPosition;
            // The cursor starts one column to the right because position (0,0) is taken by the
            // template itself.
            Vector3 startPos = beginpos + new Vector3(GAP_SLOT_X, 0, 0);
            uint slotNum = 0;
            for (uint posRow = 0; posRow < COUNT_SLOT_Y; posRow++)
            {
                for (uint posCol = 0; posCol < COUNT_SLOT_X; posCol++)
                {
                    UIStallItemSlot stallItemSlot;
                    if (posCol == 0 && posRow == 0)
                    {
                        stallItemSlot = m_View.stallSlotInst;
                    }
                    else 
                    {
                        // Each clone is re-parented to the slot group. Its local position and
                        // scale are then set, so the placement is relative to the group and not to
                        // the world position passed to Instantiate.
                        stallItemSlot = GameObject.Instantiate(m_View.stallSlotInst, startPos, Quaternion.identity) as UIStallItemSlot;
                        stallItemSlot.transform.parent = m_View.stallSlotInstGroup.transform;
                        stallItemSlot.transform.localPosition = startPos;
                        stallItemSlot.transform.localScale = m_View.stallSlotInstGroup.transform.localScale;
                        startPos += new Vector3(GAP_SLOT_X, 0, 0);
                    }
                    stallItemSlot.slotIdx = slotNum;
                    stallItemSlot.name = " " + slotNum;
                    UIItemSlotDragDropContainer dragDropContainer = stallItemSlot.GetComponentInChildren<UIItemSlotDragDropContainer>();
                    if (dragDropContainer != null)
                    {
                        // Marking the slot's drop container as a storage box is what lets
                        // OnSlotItemBtnDragDrop tell a drop onto another stall slot (reorder) from
                        // a drop onto the inventory (move out).
                        dragDropContainer.isStorageBox = true;
                    }
                    m_stallSlotInsts.Add(stallItemSlot);
                    slotNum++;
                }
                // At the end of a row, x goes back to the template column and y moves down one row
                // gap. The next row's first slot is then cloned there.
                startPos.x = beginpos.x;
                startPos += new Vector3(0, -GAP_SLOT_Y, 0);
            }

            for (uint slotIdx = 0; slotIdx < m_stallSlotInsts.Count; slotIdx++)
            {
                UIStallItemSlot stallItemSlot = m_stallSlotInsts[(int)slotIdx];
                // Each click delegate carries its own slot widget as the argument, so
                // OnSlotBtnClick knows which slot was pressed.
                EventDelegate clickDele = new EventDelegate(this,"OnSlotBtnClick");
                clickDele.parameters[0] = new EventDelegate.Parameter(stallItemSlot);
                stallItemSlot.GetComponent<UIButton>().onClick.Add(clickDele);
                
                
                if (IsShopOwner)
                {
                    stallItemSlot.gameObject.GetComponentInChildren<UIInventoryDragSlot>().enabled = true;
                    EventDelegate dropDele = new EventDelegate(this, "OnSlotItemBtnDragDrop");
                    // Drag and drop delegates carry the numeric slot index, which
                    // OnSlotItemBtnDragDrop and OnSlotItemBtnStartDrag receive as idx.
                    dropDele.parameters[0] = new EventDelegate.Parameter(slotIdx);
                    stallItemSlot.GetComponent<UIInventoryDragSlot>().onItemDrop.Add(dropDele);

                    EventDelegate dragDele = new EventDelegate(this, "OnSlotItemBtnStartDrag");
                    dragDele.parameters[0] = new EventDelegate.Parameter(slotIdx);
                    stallItemSlot.GetComponent<UIInventoryDragSlot>().onDragStart.Add(dragDele);
                }
                else 
                {
                    stallItemSlot.gameObject.GetComponentInChildren<UIInventoryDragSlot>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Picks the item source to show. An owner of an expired shop sees the shop's inventory
        /// backup. Everyone else, including a visitor of an expired shop, sees the furniture box.
        /// </summary>
        ItemBase[] GetAllItemSlots()
        {
            if (IsShopOwner && IsShopExpired)
            {
                return CURRENT_SHOP_INFO.InventoryBackup.GetAllItemSlots();
            }
            else
            {
                return CURRENT_FURNITURE_BOX.GetAllItemSlots();
            }
        }

        /// <summary>
        /// Fills every slot from the item source, then overlays trade records. It relies on
        /// createSlotInsts having built at least Capacity slots and on Prices having an entry per
        /// slot. Finally it syncs the stop-stall button.
        /// </summary>
        void refreshItemDat() 
        {
            ItemBase[] allSlots = GetAllItemSlots();
            // Runs over the box capacity and reads the same index in the item array, the slot list
            // and the price list.
            for (uint idx = 0; idx < CURRENT_FURNITURE_BOX.Capacity; idx++)
            {
                ItemBase itemData = allSlots[idx];
                UIStallItemSlot stallItemSlot = m_stallSlotInsts[(int)idx];

                if (itemData != null)
                {
                    stallItemSlot.setData(itemData);
                    stallItemSlot.setPrice(CURRENT_SHOP_INFO.Prices[idx]);
                    stallItemSlot.setCount(itemData.GetCount());
                    Debug.Log("============ITEM PRICE========" + idx + "//" + CURRENT_SHOP_INFO.Prices[idx]);
                    stallItemSlot.isSoldout = false;
                }
                else
                {
                    stallItemSlot.clean();
                }
            }

            // Each trade record marks a sold slot. The record's item, the slot price and the
            // item's count are shown, and the slot is flagged sold out. That flag makes a later
            // owner click collect the money for that slot.
            foreach (ShopTradeRecord record in CURRENT_SHOP_INFO.TradeRecords)
            {
                UIStallItemSlot stallItemSlot = m_stallSlotInsts[(int)record.ItemSlot];
                ItemBase itemData = record.TradeItemBase;
                stallItemSlot.setData(itemData);
                stallItemSlot.setPrice(CURRENT_SHOP_INFO.Prices[(int)record.ItemSlot]);
                stallItemSlot.setCount(itemData.GetCount(0));
                stallItemSlot.isSoldout = true;
            }
            
            CheckShowStopStallButton();
        }

        /// <summary>
        /// Reacts to a single slot change in the box, given as an int index, with −1 meaning all
        /// slots. Every call sets the change flag used by OnUIDestory, even when no player is
        /// cached. A −1 only logs. Unlike GetAllItemSlots, the source choice here checks expiry
        /// alone, without checking ownership.
        /// </summary>
        void OnStorageboxDataChange(params object[] data)
        {
            FurnitureBoxChangeEverHappended = true;
            if (m_LocalPlayer != null)
            {
                int changedSlot = (int)data[0];
                if (changedSlot != -1)
                {
                    ItemBase[] allItemBases = null;
                    if (IsShopExpired)
                    {
                        allItemBases = CURRENT_SHOP_INFO.InventoryBackup.GetAllItemSlots();
                    }
                    else
                    {
                        allItemBases = CURRENT_FURNITURE_BOX.GetAllItemSlots();
                    }
                    
                    ItemBase itemData = allItemBases[changedSlot];
                    UIStallItemSlot stallItemSlot = m_stallSlotInsts[changedSlot];
                    if (itemData == null)
                    {
                        stallItemSlot.clean();
                    }
                    else 
                    {
                        // When a new item object lands in the slot, its price is reset on the
                        // server and in the slot to the item's full sell price, cut to ushort.
                        // When the same object stays, for example after a fold that only changed
                        // its count, price and count labels are left as they were.
                        if (stallItemSlot.getData() != itemData)//pretend reset commodity will not trigger
                        {
                            stallItemSlot.setData(itemData);
                            ushort defaultPrice = (ushort)itemData.GetSellPrice_All();
                            MarketManager.instance.SetPrice(CURRENT_SHOP_INFO.BoxGlobalUniqueID, changedSlot, defaultPrice);
                            stallItemSlot.setPrice(defaultPrice);
                            stallItemSlot.setCount(itemData.GetCount());
                        }
                    }
                }
                else
                {
                    Debug.Log("refresh all item ==============");
                }
            }
        }

        /// <summary>
        /// Shows the stop-stall button to the owner only while the shop is not open for trade.
        /// Visitors' button is hidden in Init_ToggleOwnerMode instead.
        /// </summary>
        void CheckShowStopStallButton()
        {
            if (IsShopOwner)
            {
                m_View.BtnStopStall.gameObject.SetActive(!CURRENT_SHOP_INFO.IsOpen);
            }
        }

        /// <summary>
        /// Moves the highlight to the clicked slot and updates the action buttons. For an owner,
        /// clicking a sold-out slot claims that slot's earnings right away through
        /// CollectMoneySingle, with the index cut to a byte, and empties the slot. A visitor only
        /// sees the purchase button when the slot holds something.
        /// </summary>
        public void OnSlotBtnClick(UIStallItemSlot slotInst)
        {
            bool isSelect = true;
            if (currentSelectSlotInst != null)
            {
                currentSelectSlotInst.setSelected(false);
            }
            currentSelectSlotInst = slotInst;
            slotInst.setSelected(isSelect);
            if (IsShopOwner)
            {
                if (!currentSelectSlotInst.isEmpty)
                {
                    if (currentSelectSlotInst.isSoldout)//need take money back
                    {
                        m_View.BtnTakeBack.SetVisible(false);
                        m_View.BtnSetPriceDecrease.SetVisible(false);
                        m_View.BtnSetPriceIncrease.SetVisible(false);
                        MarketManager.instance.CollectMoneySingle(CURRENT_SHOP_INFO.OwnerUserID, (byte)currentSelectSlotInst.slotIdx);
                        currentSelectSlotInst.clean();
                    }
                    else 
                    {
                        // In this branch the slot is not sold out, so the comparison with true
                        // makes the take-back button hidden. The price buttons appear only while
                        // editing a shop that has not expired.
                        m_View.BtnTakeBack.SetVisible(currentSelectSlotInst.isSoldout == isSelect);
                        m_View.BtnSetPriceDecrease.SetVisible(IsInEditMode&&!IsShopExpired);
                        m_View.BtnSetPriceIncrease.SetVisible(IsInEditMode && !IsShopExpired);
                    }
                }
                else
                {
                    m_View.BtnTakeBack.SetVisible(false);
                    m_View.BtnSetPriceDecrease.SetVisible(false);
                    m_View.BtnSetPriceIncrease.SetVisible(false);
                }
            }
            else
            {
                m_View.BtnPurchase.SetVisible(!currentSelectSlotInst.isEmpty);
            }
        }

        #region UIEventCallback
        /// <summary>
        /// Handles fresh shop data. The first argument is the box's global ID, and events for other
        /// boxes are ignored. The second argument is the owner's user ID, used to fetch the new
        /// ShopInfo. A visitor whose shop turns out closed gets a floating notice and the stall is
        /// toggled away. Otherwise the view is rebuilt.
        /// </summary>
        public void OnShopInfoChanged(params object[] data)
        {
            ushort globalUniqueID = (ushort)data[0];
            if (globalUniqueID != CURRENT_FURNITURE_BOX.GlobalUniqueID) return;

            ulong ownerUserID = (ulong)data[1];
            ShopInfo shopInfoBefore = CURRENT_SHOP_INFO;
            CURRENT_SHOP_INFO = MarketManager.instance.GetShopInfoByUserID(ownerUserID);
            if (ownerUserID != GameFacade.LocalPlayerUserID && CURRENT_SHOP_INFO != null && !CURRENT_SHOP_INFO.IsOpen)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_SHOP_IS_CLOSED"));
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ToggleStall);
                return;
            }

            InitializeView();
            // Slots are built only on the first arrival of shop info. This covers a seller whose
            // shop was just started, and avoids cloning a second grid on later updates.
            if (shopInfoBefore == null)
            {
                createSlotInsts();
            }
            refreshItemDat();
        }

        /// <summary>
        /// True only when a shop exists and its owner ID matches the cached local player.
        /// m_LocalPlayer must already be set, which OnUIOpen ensures.
        /// </summary>
        bool IsShopOwner
        {
            get 
            {
                return CURRENT_SHOP_INFO != null && m_LocalPlayer.UserID == CURRENT_SHOP_INFO.OwnerUserID;    
            }
        }

        /// <summary>
        /// Reads the expiry flag straight from the shop info, so callers must have checked that a
        /// shop exists.
        /// </summary>
        bool IsShopExpired
        {
            get 
            {
                return CURRENT_SHOP_INFO.IsShopExpired;
            }
        }

        /// <summary>
        /// Raises the shop panel's depth when a drag starts, so the dragged item draws above other
        /// panels.
        /// </summary>
        public void OnSlotItemBtnStartDrag(uint idx)
        {
            NGUITools.BringForward(m_View.shopGroupPanel.gameObject);
        }

        /// <summary>
        /// Handles an item dragged out of stall slot idx onto whatever
        /// UIInventoryDragSlot.DRAG_TARGET holds. The target index comes from an inventory slot or
        /// a stall slot, or is −1 when the target is neither. Nothing happens unless the target is
        /// a drop container. The expired branch uses the shop's backup, and the live branch uses
        /// the furniture box.
        /// </summary>
        public void OnSlotItemBtnDragDrop(uint idx)
        {
            int targetIdx = -1;
            if (UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIInventorySlot>() != null)
            {
                targetIdx = (int)UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIInventorySlot>().posIdx;
            }
            else if (UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIStallItemSlot>() != null)
            {
                targetIdx = (int)UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIStallItemSlot>().slotIdx;
            }

            Inventory inventory = m_LocalPlayer.GetInventory();
            if (UIInventoryDragSlot.DRAG_TARGET is UIItemSlotDragDropContainer)
            {
                //ui drop
                UIItemSlotDragDropContainer targetItemDropBoard = (UIItemSlotDragDropContainer)UIInventoryDragSlot.DRAG_TARGET;
                if (targetItemDropBoard.isStorageBox)
                {
                    //sort
                    if (idx != targetIdx)
                    {
                        // Reordering inside the stall swaps the two items and also swaps their
                        // prices, so each price follows its item. For example, if slot 2 costs 50
                        // and slot 7 costs 80, dragging 2 onto 7 leaves slot 2 at 80 and slot 7 at
                        // 50.
                        Debug.Log("from :" + idx + "//to   " + targetIdx);

                        if (IsShopExpired)
                        {
                            CURRENT_SHOP_INFO.InventoryBackup.Swap((int)idx, targetIdx);
                        }
                        else
                        {
                            CURRENT_FURNITURE_BOX.Swap((int)idx, targetIdx);
                        }

                        // Both prices are read before either SetPrice call, so the second write
                        // does not see the first.
                        ushort fromPrice = CURRENT_SHOP_INFO.Prices[idx];
                        ushort toPrice = CURRENT_SHOP_INFO.Prices[targetIdx];
                        MarketManager.instance.SetPrice(CURRENT_SHOP_INFO.BoxGlobalUniqueID, (int)idx, toPrice);
                        MarketManager.instance.SetPrice(CURRENT_SHOP_INFO.BoxGlobalUniqueID, targetIdx, fromPrice);
                        m_stallSlotInsts[(int)idx].setPrice(toPrice);
                        m_stallSlotInsts[targetIdx].setPrice(fromPrice);
                    }
                    return;
                }
                // A drop onto the player's inventory. An empty target slot receives the stall
                // item. An item of a different kind is exchanged. The same non-foldable kind is
                // also exchanged. The same foldable kind is folded into the inventory stack.
                if (IsShopExpired)
                {
                    ItemBase inventoryItem = m_LocalPlayer.GetInventory().GetBySlot(targetIdx);
                    ItemBase stallItem = CURRENT_SHOP_INFO.InventoryBackup[(int)idx];
                    if (inventoryItem == null)
                    {
                        CURRENT_SHOP_INFO.InventoryBackup.RemoveItem(stallItem);
                        // Announces the cleared stall slot before placing the item in the
                        // inventory. OnStorageboxDataChange then clears that slot in the view.
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.STORAGE_BOX_DATA_CHANGED, (int)idx);

                        m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                    }
                    else if (inventoryItem.GetDataID() == stallItem.GetDataID())
                    {
                        if (!stallItem.IsFoldable())
                        {
                            m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                            CURRENT_SHOP_INFO.SetItemDirect(inventoryItem, (int)idx);
                            Debug.Log("add :" + inventoryItem.ToString() + "--->" + idx);
                        }
                        else
                        {
                            ItemEntity stallEntity = stallItem as ItemEntity;
                            ItemEntity inventoryEntity = inventoryItem as ItemEntity;
                            // Fold merges the stall stack into the inventory stack and reports
                            // success. On success, both changed slots are announced so their views
                            // refresh.
                            if (inventoryEntity.Fold(stallEntity))
                            {
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.STORAGE_BOX_DATA_CHANGED, (int)idx);
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, targetIdx);
                            }
                        }
                    }
                    else
                    {
                        m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                        CURRENT_SHOP_INFO.SetItemDirect(inventoryItem, (int)idx);
                    };
                }
                else
                {
                    ItemBase inventoryItem = m_LocalPlayer.GetInventory().GetBySlot(targetIdx);
                    ItemBase stallItem = CURRENT_FURNITURE_BOX.GetBySlot((int)idx);
                    if(inventoryItem == null)
                    {
                        CURRENT_FURNITURE_BOX.RemoveItem(stallItem);
                        m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                    }
                    else if (inventoryItem.GetDataID() == stallItem.GetDataID())
                    {
                        if (!stallItem.IsFoldable())
                        {
                            m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                            CURRENT_FURNITURE_BOX.SetItemDirect(inventoryItem, (int)idx);
                            Debug.Log("add :" + inventoryItem.ToString() + "--->" + idx);
                        }
                        else
                        {
                            ItemEntity stallEntity = stallItem as ItemEntity;
                            ItemEntity inventoryEntity = inventoryItem as ItemEntity;
                            if(inventoryEntity.Fold(stallEntity))
                            {
                                // After a fold, a fully merged stall stack (count 0) is removed
                                // from the box. A partly merged one stays, and its slot is
                                // announced so the shown count updates.
                                if (stallEntity.GetCount() == 0)
                                {
                                    CURRENT_FURNITURE_BOX.RemoveItem(stallItem);
                                }
                                else
                                {
                                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.STORAGE_BOX_DATA_CHANGED, (int)idx);
                                }
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, targetIdx); 
                            }
                        }
                    }
                    else
                    {
                        m_LocalPlayer.GetInventory().SetItemDirect(stallItem, targetIdx);
                        CURRENT_FURNITURE_BOX.SetItemDirect(inventoryItem, (int)idx);
                    };
                }
            }
        }
        #endregion

        #region UI Operations
        /// <summary>
        /// Rebuilds all panel and button visibility from the current shop, owner and edit state.
        /// Order matters: HideAllContainer resets the containers, Init_ToggleOwnerMode can change
        /// edit mode, and Init_Inventory runs last, so its item-info and message-board visibility
        /// win.
        /// </summary>
        public void InitializeView()
        {
            HideAllContainer();
            Init_MyMoney();
            Init_ToggleOwnerMode();
            Init_ModifyName();
            Init_PurchaseButton();
            Init_Message();
            Init_Inventory();
        }

        void HideAllContainer()
        {
            m_View.setupContainer.SetVisible(false);
            m_View.shopGroupPanel.SetVisible(false);
            m_View.detailAndMsgContainer.SetVisible(false);
        }

        void Init_MyMoney()
        {
            //查询自己的金钱
            m_View.LabelMyMoney.text = m_LocalPlayer.Gold.ToString();
        }

        /// <summary>
        /// With no shop, only the setup panel is offered, and only inside the big market. An owner
        /// of an expired shop is forced into edit mode with the toggle hidden, so goods can be
        /// taken back from the backup. An owner of a live shop edits exactly while the shop is not
        /// open. A visitor gets the browsing panels and no stop or toggle button.
        /// </summary>
        void Init_ToggleOwnerMode()
        {
            //是否开启建摊的功能入口
            if(CURRENT_SHOP_INFO == null)
            {
                if (FarmManager.instance.IsInBigMarket())
                {
                    m_View.setupContainer.SetVisible(true);
                }
                return;
            }

            if (IsShopOwner)
            {
                if (IsShopExpired)
                {
                    m_View.shopGroupPanel.SetVisible(true);
                    m_View.detailAndMsgContainer.SetVisible(true);
                    m_View.BtnToggleInventory.SetVisible(false);
                    IsInEditMode = true;
                    Init_Inventory();
                }
                else 
                {
                    m_View.shopGroupPanel.SetVisible(true);
                    m_View.detailAndMsgContainer.SetVisible(true);
                    m_View.BtnToggleInventory.SetVisible(true);
                    IsInEditMode = !CURRENT_SHOP_INFO.IsOpen;
                }
            }
            else
            {
                m_View.BtnStopStall.gameObject.SetActive(false);
                m_View.shopGroupPanel.SetVisible(true);
                m_View.BtnToggleInventory.SetVisible(false);
                m_View.detailAndMsgContainer.SetVisible(true);
                m_View.itemInfoGroupPanel.SetVisible(true);
                m_View.msgBoardGroup.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Matches the toggle label and panels to the mode. In edit mode the item info and message
        /// board are hidden, and the mini inventory is requested in stall style with argument 1.
        /// Outside edit mode the mini inventory is requested with null and 0, and the info and
        /// board are shown. Visitors never enter edit mode here, so they get the second branch.
        /// </summary>
        void Init_Inventory()
        {
            if (IsInEditMode)
            {
                if (IsShopOwner)
                {
                    m_View.btnToggleInventoryLabel.text = LocManager.instance.DoLoc("UITXT_BIGMARKET_OPEN_STALL");
                }
                else
                {
                    m_View.btnToggleInventoryLabel.text = LocManager.instance.DoLoc("UITXT_BIGMARKET_CLOSE_INVENTORY");
                }
                m_View.itemInfoGroupPanel.SetVisible(false);
                m_View.msgBoardGroup.gameObject.SetActive(false);
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(
                EventID.ToggleMinInventory, EFullInventoryStyle.EStallMode, 1);
            }
            else
            {
                if (IsShopOwner)
                {
                    m_View.btnToggleInventoryLabel.text = LocManager.instance.DoLoc("UITXT_BIGMARKET_PAUSE_STALL");
                }
                else
                {
                    m_View.btnToggleInventoryLabel.text = LocManager.instance.DoLoc("UITXT_BIGMARKET_OPEN_INVENTORY");
                }
                m_View.itemInfoGroupPanel.SetVisible(true);
                m_View.msgBoardGroup.gameObject.SetActive(true);
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(
                EventID.ToggleMinInventory, null, 0);
            }
        }

        /// <summary>
        /// The rename button stays hidden in every branch. The title label shows the expired text
        /// only to the owner of an expired shop, and is blank otherwise.
        /// </summary>
        void Init_ModifyName()
        {
            //改名功能显示
            if (CURRENT_SHOP_INFO == null)
            {
                m_View.BtnModifyTitle.SetVisible(false);
                m_View.shopTitleLabel.text = string.Empty;
                return;
            }
            if (IsShopOwner)
            {
                
                if (IsShopExpired)
                {
                    m_View.BtnModifyTitle.SetVisible(false);
                    m_View.shopTitleLabel.text = LocManager.instance.DoLoc("UITXT_BIGMARKET_EXPIRED");
                }
                else 
                {
                    m_View.BtnModifyTitle.SetVisible(false);
                    m_View.shopTitleLabel.text = string.Empty;
                }
            }
            else
            {
                m_View.BtnModifyTitle.SetVisible(false);
                m_View.shopTitleLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Price buttons show only with a selected slot, in edit mode, on a shop that has not
        /// expired. Take-back starts hidden in every case. Purchase is offered to visitors of an
        /// existing shop.
        /// </summary>
        void Init_PurchaseButton()
        {
            if (currentSelectSlotInst != null)
            {
                m_View.BtnSetPriceDecrease.SetVisible(IsInEditMode&&!IsShopExpired);
                m_View.BtnSetPriceIncrease.SetVisible(IsInEditMode && !IsShopExpired);
            }
            else 
            {
                m_View.BtnSetPriceDecrease.SetVisible(false);
                m_View.BtnSetPriceIncrease.SetVisible(false);
            }
            if (CURRENT_SHOP_INFO == null)
            {
                m_View.BtnPurchase.SetVisible(false);
                m_View.BtnTakeBack.SetVisible(false);
                return;
            }
            //购买按钮
            if (IsShopOwner)
            {
                //设置价格的按钮
                m_View.BtnPurchase.SetVisible(false);
                m_View.BtnTakeBack.SetVisible(false);
            }
            else
            {
                m_View.BtnTakeBack.SetVisible(false);
                m_View.BtnPurchase.SetVisible(true);
            }
        }

        /// <summary>
        /// Owners get the small leave-message button plus delete. Visitors get the large
        /// leave-message button only. With no shop, all three are hidden.
        /// </summary>
        void Init_Message()
        {
            if (CURRENT_SHOP_INFO == null)
            {
                m_View.BtnLeaveMsg.SetVisible(false);
                m_View.BtnLeaveMsg_small.SetVisible(false);
                m_View.BtnDelMsg.SetVisible(false);
                return;
            }

            if (IsShopOwner)
            {
                m_View.BtnLeaveMsg.SetVisible(false);
                m_View.BtnLeaveMsg_small.SetVisible(true);
                m_View.BtnDelMsg.SetVisible(true);
            }
            else
            {
                m_View.BtnLeaveMsg.SetVisible(true);
                m_View.BtnLeaveMsg_small.SetVisible(false);
                m_View.BtnDelMsg.SetVisible(false);
            }
        }
        #endregion

        #region UI Event handling
        /// <summary>
        /// Ignored for anyone but the owner. Flipping out of edit mode opens the shop for visitors
        /// and pushes both box and player. Flipping into edit mode pauses the shop and pushes the
        /// box only. The view and stop button are then rebuilt for the new mode.
        /// </summary>
        void OnToggleInvenotryBtnClick()
        {
            if (!IsShopOwner)
            {
                return;
            }
            IsInEditMode = !IsInEditMode;
            //在开启和结束之前，都要同步数据到其他玩家
            if (!IsInEditMode)
            {
                //open shop for wander user view
                MarketManager.instance.ShopOpen(true);
                SaveLoadManager.instance.PushStorageBox2Server(CURRENT_FURNITURE_BOX);
                SaveLoadManager.instance.PushPlayerInfo2Server(m_LocalPlayer);
            }
            else
            {
                MarketManager.instance.ShopOpen(false);
                SaveLoadManager.instance.PushStorageBox2Server(CURRENT_FURNITURE_BOX);
                //pause inventory for wander user view
            }

            InitializeView();
            CheckShowStopStallButton();
        }

        /// <summary>
        /// Starts a shop on the current box with an empty name, but only if none exists yet. The
        /// resulting shop data is handled by OnShopInfoChanged.
        /// </summary>
        void OnSetupBtnClick()
        {
            if (CURRENT_SHOP_INFO == null)
            {
                MarketManager.instance.StartShop(CURRENT_FURNITURE_BOX.GlobalUniqueID, string.Empty);
            }
        }

        /// <summary>
        /// An owner inside the big market is shown a notice, but ToggleStall is dispatched in every
        /// case, the same event the other close paths use.
        /// </summary>
        void OnCloseBtnClick()
        {
            if (IsShopOwner && FarmManager.instance.IsInBigMarket())
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, LocManager.instance.DoLoc("UITXT_STALL_OWNER_CANNOTMOVE"));
            }
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ToggleStall);
        }

        /// <summary>
        /// Sends a buy request for the selected slot of the current box. Nothing local changes
        /// here.
        /// </summary>
        void OnPurchaseBtnClick()
        {
            if (currentSelectSlotInst == null)
            {
                return;
            }
            MarketManager.instance.Buy(CURRENT_FURNITURE_BOX.GlobalUniqueID , (int)currentSelectSlotInst.slotIdx);
        }

        /// <summary>
        /// Lowers the selected slot's price by one tenth of the item's full sell price, rounded
        /// down, with a step of at least 1 and a floor of 1. For example, with sell price 45 and
        /// current price 30, the step is floor(4.5) = 4 and the new price is 26. With sell price 5,
        /// floor(0.5) = 0, so the step becomes 1. The view is updated before the server call.
        /// </summary>
        void OnSetPriceDecreaseBtnClick()
        {
            if (currentSelectSlotInst.getData() == null)
            {
                return;
            }
            int soltIdx = (int)currentSelectSlotInst.slotIdx;
            int price = CURRENT_SHOP_INFO.Prices[soltIdx];

            int gap = Mathf.Max((int)Mathf.Floor(currentSelectSlotInst.getData().GetSellPrice_All() * 0.1f), 1);
            int newPrice = price - gap;
            if (newPrice < 1)
            {
                newPrice = 1;
            }
            currentSelectSlotInst.setPrice((ushort)newPrice);
            MarketManager.instance.SetPrice(CURRENT_FURNITURE_BOX.GlobalUniqueID, (int)currentSelectSlotInst.slotIdx, newPrice);
        }

        /// <summary>
        /// Raises the price by the same step as the decrease handler, capping at 9999. For example,
        /// price 9995 with a step of 10 gives 9999, not 10005. The view is updated, then the new
        /// price is sent for the box and slot.
        /// </summary>
        void OnSetPriceIncreaseBtnClick()
        {
            if (currentSelectSlotInst.getData() == null)
            {
                return;
            }
            int soltIdx = (int)currentSelectSlotInst.slotIdx;
            int price = CURRENT_SHOP_INFO.Prices[soltIdx];

            int gap = Mathf.Max((int)Mathf.Floor(currentSelectSlotInst.getData().GetSellPrice_All() * 0.1f), 1);
            int newPrice = price + gap;
            if (newPrice > 9999)
            {
                newPrice = 9999;
            }
            currentSelectSlotInst.setPrice((ushort)newPrice);
            MarketManager.instance.SetPrice(CURRENT_FURNITURE_BOX.GlobalUniqueID, (int)currentSelectSlotInst.slotIdx, newPrice);
        }

        /// <summary>
        /// Collects the owner's earnings as a whole, unlike CollectMoneySingle, which the slot
        /// click uses for one sold slot.
        /// </summary>
        void OnTakebackBtnClick()
        {
            MarketManager.instance.CollectMoney(CURRENT_SHOP_INFO.OwnerUserID);
        }

        /// <summary>
        /// Reuses StartShop on the current box with a fixed name.
        /// </summary>
        void OnRenameShopClick()
        {
            MarketManager.instance.StartShop(CURRENT_FURNITURE_BOX.GlobalUniqueID, "ShopTempName");
        }

        /// <summary>
        /// Sends the input text as a message to the shop's owner, then empties the input.
        /// </summary>
        void OnLeaveMsgBtnClick()
        {
            MarketManager.instance.LeaveMessage(CURRENT_SHOP_INFO.OwnerUserID, m_View.msgInput.value);
            m_View.msgInput.value = string.Empty;
        }

        /// <summary>
        /// Clears the owner's messages on the server and in the chat list, and shows the
        /// placeholder label again. OnStallMessageReceived hides it once text arrives.
        /// </summary>
        void OnDelMsgBtnClick()
        {
            MarketManager.instance.ClearMessages(CURRENT_SHOP_INFO.OwnerUserID);
            m_View.chatAreaTextList.Clear();
            m_View.msgLabel.SetVisible(true);
        }

        /// <summary>
        /// Shows the polled message board for the current shop. The first argument is the owner's
        /// ID, and replies for other shops are dropped. Public board notices are kept only inside
        /// the big market, and visit notices only outside it. Kept notices become "name: content"
        /// lines joined by newlines, for example "A: hi\nB: yo".
        /// </summary>
        void OnStallMessageReceived(params object[] data)
        {
            ulong targetUserID = (ulong)data[0];
            if (CURRENT_SHOP_INFO == null || CURRENT_SHOP_INFO.OwnerUserID != targetUserID)
            {
                return;
            }

            message.NoticeRes resp = (message.NoticeRes)data[1];

            int msgCnt = 0;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (message.Notice msg in resp.data)
            {
                // global message
                if (msg.type == (uint)ENoticeType.BoardPublic)
                {
                    if (!FarmManager.instance.IsInBigMarket())
                    {
                        continue;
                    }
                }

                // user private message
                if (msg.type == (uint)ENoticeType.BoardVisit)
                {
                    if (FarmManager.instance.IsInBigMarket())
                    {
                        continue;
                    }
                }

                // The post-increment adds a newline before every kept entry except the first.
                if (msgCnt++ > 0 )
                    stringBuilder.Append("\n");

                stringBuilder.Append(string.Format("{0}: {1}", msg.source_name, msg.content));
            }
            string comb = stringBuilder.ToString();
            // The list is replaced with one combined entry, not appended to, so each poll shows
            // the full current board.
            m_View.chatAreaTextList.Clear();
            m_View.chatAreaTextList.Add(comb);

            if (comb.Length > 0)
            {
                m_View.msgLabel.SetVisible(false);
            }
        }

        /// <summary>
        /// Blanks every item-detail label and hides the price group and icon, so no previous item
        /// shows when the screen opens.
        /// </summary>
        void CleanItemInfo()
        {
            m_View.itemTitleLabel.text = string.Empty;
            m_View.itemAmountLabel.text = string.Empty;
            m_View.itemPlusInfoTitleLabel.text = string.Empty;
            m_View.itemPlusInfoLabel.text = string.Empty;
            m_View.itemPlusInfoLabel2.text = string.Empty;
            m_View.itemPlusInfoTitleLabel2.text = string.Empty;
            m_View.itemLevelTitleLabel.text = string.Empty;
            m_View.itemLevelListLabel.text = string.Empty;
            m_View.sellPriceGroup.SetActive(false);
            m_View.itemIconTexture.SetVisible(false);
        }

        /// <summary>
        /// Closes the stall. All remaining items move back to the player, from the backup if the
        /// shop is expired, and the data is pushed to the server. Then earnings are collected,
        /// messages are cleared, the shop ends and the screen closes. If an item does not fit, it
        /// stays in the stall and the problem is only logged.
        /// </summary>
        void OnStopStallBtnClick()
        {
            ItemBase[] itemBases = null;
            // Expiry is read once, so the item source and the removal target stay the same for the
            // whole loop.
            bool expiredShop = CURRENT_SHOP_INFO.IsShopExpired;
            if (expiredShop)
            {
                itemBases = CURRENT_SHOP_INFO.InventoryBackup.GetAllItemSlots();
            }
            else 
            {
                itemBases = CURRENT_FURNITURE_BOX.GetAllItemSlots();
            }

            bool playerHasChange = false;
            for (int i = 0; i < itemBases.Length; i++)
            {
                ItemBase itemData = itemBases[i];
                if (itemData != null)
                {
                    if (!m_LocalPlayer.AddItem(itemData))
                    {
                        BSLog.GeneralError("[OnStopStallBtnClick]can not collect rest items...");
                    }
                    else if (!expiredShop)
                    {
                        CURRENT_FURNITURE_BOX.RemoveItem(itemData);
                    }
                    else 
                    {
                        CURRENT_SHOP_INFO.InventoryBackup.RemoveItem(itemData);
                    }
                    // Set for every non-null item, even one AddItem rejected. A push is therefore
                    // made whenever the stall held anything.
                    playerHasChange = true;
                }
            }
            if (playerHasChange)
            {
                SaveLoadManager.instance.PushPlayerInfo2Server(m_LocalPlayer);
                SaveLoadManager.instance.PushStorageBox2Server(CURRENT_FURNITURE_BOX);
            }
            //close stall
            MarketManager.instance.CollectMoney(CURRENT_SHOP_INFO.OwnerUserID);
            // Cleared because the push above already saved the changes, so OnUIDestory will not
            // push again.
            FurnitureBoxChangeEverHappended = false;
            MarketManager.instance.ClearMessages(CURRENT_SHOP_INFO.OwnerUserID);
            MarketManager.instance.EndShop(CURRENT_FURNITURE_BOX.GlobalUniqueID);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ToggleStall);
        }

        /// <summary>
        /// Handles a shop open or closed notice. The first argument is the box ID, and events for
        /// other boxes are ignored. The second argument is the new open flag. On close, a notice is
        /// shown and the same path as the close button runs.
        /// </summary>
        void OnShopOpenChange(params object[] data) 
        {
            ushort globalUniqueID = (ushort)data[0];
            if (globalUniqueID != CURRENT_FURNITURE_BOX.GlobalUniqueID) return;

            bool shopOpenFlag = (bool)data[1];
            if (!shopOpenFlag)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_SHOP_IS_CLOSED"));
                OnCloseBtnClick();
            }
        }
        #endregion

        #region Coroutine

        /// <summary>
        /// Enumerator of the running message poller. OnUIOpen replaces it on each open, and
        /// OnUIDestory stops it.
        /// </summary>
        IEnumerator UpdateMsgEnumerator;

        /// <summary>
        /// Endless poll loop. While no shop is set, it waits one frame at a time. Once a shop
        /// exists, it requests the owner's messages and waits six seconds before the next request.
        /// The replies arrive through OnStallMessageReceived.
        /// </summary>
        IEnumerator GetMessagesCoroutine()
        {
            while (true)
            {
                if (CURRENT_SHOP_INFO == null)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                if (CURRENT_SHOP_INFO != null)
                {
                    MarketManager.instance.GetMessagesAsync(CURRENT_SHOP_INFO.OwnerUserID);
                }
                yield return new WaitForSeconds(6.0f);
            }
        }
        #endregion
    }
}
