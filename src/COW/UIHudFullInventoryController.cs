/*
 * Shows the local player's full inventory as a grid of slot widgets and handles selecting,
 * sorting, splitting, selling and drag-dropping items between slots and storage containers. Init
 * builds the slot grid once and wires button and per-slot callbacks; each open binds the player,
 * fills every slot from the inventory, places the selection frame and subscribes to slot and gold
 * events. Selection changes are written back to the inventory and broadcast, so other panels can
 * show the chosen item. Gold changes animate the money label towards the new value.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SolneZa;
using Winter;
using UnityEngine;

namespace COW
{
	public class UIHudFullInventoryController : UIBaseController
	{
		private HudFullInventoryView m_View = null;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UIHUDFULLINVENTORY;
		}

		/// <summary>
		/// Slot widgets must exist before any refresh, since every later refresh indexes them by
		/// slot number.
		/// </summary>
		protected override void OnUIInit()
		{
			base.OnUIInit();

			m_View = CreateView<HudFullInventoryView>();

			m_inventorySlotGroup = gameObject.GetComponentInChildren<UIInventorySlotGroup>();

			createSlotInsts();

			EventDelegate.Add(m_View.BtnClose.onClick, OnCloseInventoryClick);
			EventDelegate.Add(m_View.BtnSort.onClick, OnSortClick);
			EventDelegate.Add(m_View.BtnSplitOne.onClick, OnSplitOneClick);
			EventDelegate.Add(m_View.BtnSellAll.onClick, OnSellAllClick);
			EventDelegate.Add(m_View.BtnSellOne.onClick, OnSellOneClick);
		}

		protected override void OnUIOpen()
		{
			base.OnUIOpen();

			// The player is looked up only on the first open; the starting selection comes from
			// the inventory's stored selection.
			if (_currentPlayer == null) {
				_currentPlayer = GameFacade.CurrentLocalPlayer();
				Inventory inventory = _currentPlayer.GetInventory();
				_currentPageSelectedSlotIdx = (uint)inventory.CurrentSelect;
			}

			refreshInventoryDat();
			// Passing false snaps the frame into place without a tween, so it does not slide in
			// from a stale position on open.
			refreshSelectedFrameDisplay(false);

			OnSlotButtonClick(_currentPageSelectedSlotIdx);
			UpdateMoney(_currentPlayer.Gold);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, OnInventoryDataChange);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);

			ItemBase[] _itembases = _currentPlayer.GetInventory().GetAllItemSlots();
			ItemBase tempItemBase = _itembases[_currentPageSelectedSlotIdx];

			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_SLOT_INFO_UPDATE, tempItemBase, _currentPageSelectedSlotIdx);
		}

		protected override void OnUIDestory()
		{
			base.OnUIDestory();
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, OnInventoryDataChange);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
		}

		/// <summary>
		/// Shop mode shows both sell buttons and turns sell mode on for each slot widget. Stall
		/// mode shows the shop group but hides the sell buttons. Single, store and any other mode
		/// show the plain inventory group.
		/// </summary>
		public void SetMode(EFullInventoryStyle modeId)
		{
			switch (modeId)
			{
				case EFullInventoryStyle.EShopMode:
					m_View.inventoryModeGroup.SetActive(false);
					m_View.shopModeGroup.SetActive(true);
					m_View.BtnSellAll.SetVisible(true);
					m_View.BtnSellOne.SetVisible(true);
					for (int i = 0; i < m_slotInsts.Count; ++i)
					{
						m_slotInsts[i].enableSellMode(true);
					}
					break;
				case EFullInventoryStyle.EStallMode:
					m_View.inventoryModeGroup.SetActive(false);
					m_View.shopModeGroup.SetActive(true);
					m_View.BtnSellAll.SetVisible(false);
					m_View.BtnSellOne.SetVisible(false);
					break;
				case EFullInventoryStyle.ESingleMode:
				case EFullInventoryStyle.EStoreMode:
				default:
					m_View.inventoryModeGroup.SetActive(true);
					m_View.shopModeGroup.SetActive(false);
					break;
			}
		}

		#region UpDateBackpack
		private UIInventorySlotGroup m_inventorySlotGroup;
		/// <summary>
		/// Kept in slot order, so the list index equals each widget's posIdx and the inventory slot
		/// it shows.
		/// </summary>
		private List<UIInventorySlot> m_slotInsts = new List<UIInventorySlot>();

		private void createSlotInsts()
		{

			// The count check keeps a repeated init from cloning the grid a second time.
			if (m_inventorySlotGroup != null && m_slotInsts.Count == 0)
			{
				Vector3 originOffset = m_inventorySlotGroup.slotInst.gameObject.transform.localPosition;
				// The template widget sits at the origin and is reused as slot 0, so the first
				// clone starts one horizontal gap to its right.
				Vector3 totalGOOffset = originOffset + new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0f, 0f);
				for (uint i = 0; i < m_inventorySlotGroup.group_count; i++)
				{
					for (uint j = 0; j < m_inventorySlotGroup.slot_per_group; j++)
					{
						UIInventorySlot tempSlotInst;
						if (j == 0 && i == 0)
						{
							tempSlotInst = m_inventorySlotGroup.slotInst;
						}
						else
						{
							tempSlotInst = GameObject.Instantiate(m_inventorySlotGroup.slotInst, totalGOOffset, Quaternion.identity) as UIInventorySlot;
							tempSlotInst.transform.parent = m_inventorySlotGroup.gameObject.transform;
							tempSlotInst.transform.localPosition = totalGOOffset;
							tempSlotInst.transform.localScale = m_inventorySlotGroup.slotInst.transform.localScale;
							totalGOOffset += new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0f, 0f);
						}
						// Flat index is row times row length plus column; with 5 slots per group,
						// group 1, slot 2 gets index 7.
						tempSlotInst.posIdx = i * m_inventorySlotGroup.slot_per_group + j;
						tempSlotInst.setIndex(i * m_inventorySlotGroup.slot_per_group + j);
						tempSlotInst.name = "slotInst_" + (i * m_inventorySlotGroup.slot_per_group + j).ToString();
						m_slotInsts.Add(tempSlotInst);


					}
					// After each row, x returns to the template's x and y steps down by one
					// vertical gap. With gaps of 10 and 12 and the origin at 0, row 0 uses x = 0,
					// 10, 20 and row 1 starts at (0, -12).
					totalGOOffset.x = originOffset.x;
					totalGOOffset = totalGOOffset + new Vector3(0f, -m_inventorySlotGroup.gap_y_per_slot, 0f);
				}

				for (uint i = 0; i < m_slotInsts.Count; i++)
				{
					UIInventorySlot iteratedSlot = m_slotInsts[(int)i];
					// Callbacks are bound by method name with the slot index as a uint argument,
					// so the named methods must keep those names, stay public and keep a single
					// uint parameter.
					EventDelegate cbFunc = new EventDelegate(this, "OnSlotButtonClick");
					cbFunc.parameters[0] = new EventDelegate.Parameter(i);
					iteratedSlot.GetComponent<UIButton>().onClick.Add(cbFunc);

					EventDelegate slotDropCbFunc = new EventDelegate(this, "OnSlotItemBtnDragDrop");
					slotDropCbFunc.parameters[0] = new EventDelegate.Parameter(i);
					iteratedSlot.GetComponent<UIInventoryDragSlot>().onItemDrop.Add(slotDropCbFunc);

					EventDelegate slotStartCbFunc = new EventDelegate(this, "OnSlotItemBtnDragStart");
					slotStartCbFunc.parameters[0] = new EventDelegate.Parameter(i);
					iteratedSlot.GetComponent<UIInventoryDragSlot>().onDragStart.Add(slotStartCbFunc);
				}
			}
		}
		#endregion

		private void OnSortClick()
		{
			if (_currentPlayer != null)
			{
				_currentPlayer.GetInventory().Sort();
			}
		}

		private void OnCloseInventoryClick()
		{
			// Player data is pushed to the server before the toggle event is sent.
			SaveLoadManager.instance.PushPlayerInfo2Server (_currentPlayer);
			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ToggleFullInventory);
		}

		private void OnSellOneClick()
		{
			ShopManager.Instance.SellBySlot((int)_currentPageSelectedSlotIdx, 1);
		}

		private void OnSellAllClick()
		{
			// A count of -1 is what this panel passes to sell the whole stack in the selected
			// slot; the sell-one button passes 1.
			ShopManager.Instance.SellBySlot((int)_currentPageSelectedSlotIdx, -1);
		}

		/// <summary>
		/// Plays the change sound, moves the frame with a tween, stores the selection in the
		/// inventory, then broadcasts the item now in that slot with its index.
		/// </summary>
		public void OnSlotButtonClick(uint idx)
		{
			AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID);

			_currentPageSelectedSlotIdx = idx;
			refreshSelectedFrameDisplay();
			dispatchSelectEvent();

			ItemBase[] _itembases = _currentPlayer.GetInventory().GetAllItemSlots();
			ItemBase tempItemBase = _itembases[_currentPageSelectedSlotIdx];

			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_SLOT_INFO_UPDATE, tempItemBase, _currentPageSelectedSlotIdx);
		}

		public void OnSlotItemBtnDragStart(uint idx)
		{
			NGUITools.BringForward(m_View.groupPanel.gameObject);
		}

		/// <summary>
		/// idx is the dragged source slot. The target index comes from an inventory slot's posIdx
		/// or a stall slot's slotIdx, and stays -1 for any other target.
		/// </summary>
		public void OnSlotItemBtnDragDrop(uint idx)
		{
			int targetSlotIdx = -1;
			if (UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIInventorySlot>() != null)
			{
				targetSlotIdx = (int)UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIInventorySlot>().posIdx;
			}
			else if(UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIStallItemSlot>() != null)
			{
				targetSlotIdx = (int)UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIStallItemSlot>().slotIdx;
			}

			Inventory pInventory = _currentPlayer.GetInventory();
			
			if (UIInventoryDragSlot.DRAG_TARGET is UIItemSlotDragDropContainer)
			{
				UIItemSlotDragDropContainer pContainer = (UIItemSlotDragDropContainer)UIInventoryDragSlot.DRAG_TARGET;
				// Storage-box drops go to the open storage box if there is one; otherwise to the
				// player's own shop backup when the shop has expired, or to the stall's box when
				// it has not.
				if (pContainer.isStorageBox)
				{
					//Win open状态
					FurnitureHolder pFHolder = null;
					if (UIHudStorageBoxController.CURRENT_FURNITURE_BOX != null)
					{
						pFHolder = UIHudStorageBoxController.CURRENT_FURNITURE_BOX;
					}
					//outside 状态
					else
					{
						ShopInfo _shopinfo = MarketManager.instance.GetShopInfoByUserID(_currentPlayer.UserID);
						if (_shopinfo.IsShopExpired)
						{
							ItemBase myitem = pInventory.GetBySlot((int)idx);
							ItemBase targetitem = _shopinfo.InventoryBackup[targetSlotIdx];
							// An empty target receives the whole item, and it leaves the
							// inventory.
							if (targetitem == null)
							{
								pInventory.RemoveItem(myitem);
								_shopinfo.SetItemDirect(myitem, targetSlotIdx);
							}
							else if(targetitem.GetDataID() == myitem.GetDataID())
							{
								// Items with the same data ID that cannot stack trade places.
								if(!myitem.IsFoldable())
								{
									pInventory.SetItemDirect(targetitem, (int)idx);
									_shopinfo.SetItemDirect(myitem, targetSlotIdx);
								}
								else
								{
									ItemEntity tmyitem = myitem as ItemEntity;
									ItemData tmyitemdata = tmyitem.GetData();
									
									ItemEntity ttargetitem = targetitem as ItemEntity;
									// Folding merges the dragged stack into the target. If it
									// empties the source, the source is removed. Otherwise the
									// source slot is refreshed to show the remainder.
									if (ttargetitem.Fold(tmyitem))
									{
										if (tmyitem.GetCount() == 0)
										{
											pInventory.RemoveItem(tmyitem);
										}
										else//没有删除item,说明折加前target满了。
										{
											GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, (int)idx);
										}
										GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.STORAGE_BOX_DATA_CHANGED, targetSlotIdx);
									}
									
								}
							}
							else//不同item
							{
								pInventory.SetItemDirect(targetitem, (int)idx);
								_shopinfo.SetItemDirect(myitem, targetSlotIdx);
							}
						
						}
						else
						{
							pFHolder = UIHudStallController.CURRENT_FURNITURE_BOX;
						}
					}

					
					// Same empty, swap and fold rules as the expired-shop case, applied to
					// whichever box holder was chosen above.
					if (pFHolder != null)
					{
						ItemBase myitem = pInventory.GetBySlot((int)idx);
						ItemBase targetitem = pFHolder.GetBySlot(targetSlotIdx);
						if (targetitem == null)
						{
							pInventory.RemoveItem (myitem);
							pFHolder.SetItemDirect (myitem, targetSlotIdx);
						}
						else if (targetitem.GetDataID () == myitem.GetDataID ()) 
						{
							if (!myitem.IsFoldable ()) {
								pInventory.SetItemDirect(targetitem, (int)idx);
								pFHolder.SetItemDirect(myitem, targetSlotIdx);
							}
							else
							{
								ItemEntity tmyitem = myitem as ItemEntity;
								ItemData tmyitemdata = tmyitem.GetData();
								
								ItemEntity ttargetitem = targetitem as ItemEntity;
								if (ttargetitem.Fold(tmyitem))
								{
									if (tmyitem.GetCount() == 0)
									{
										pInventory.RemoveItem(tmyitem);
									}
									else//没有删除item,说明加前target满了。
									{
										GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, (int)idx);
									}
									GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.STORAGE_BOX_DATA_CHANGED, targetSlotIdx);
								}

							}
							
						}
						else
						{
							pInventory.SetItemDirect(targetitem, (int)idx);
							pFHolder.SetItemDirect(myitem, targetSlotIdx);
						}
					}

				}
				else
				{
					// Dropping onto a non-storage container swaps two inventory slots; dropping
					// onto the slot it came from does nothing.
					if ((int)idx != targetSlotIdx)
					{
						pInventory.Swap((int)idx, targetSlotIdx);
					}
				}

			}
			else if (UIInventoryDragSlot.DRAG_TARGET is UI3DCharacterDragDropContainer)
			{
			}
		}

		private void refreshSelectedFrameDisplay(bool hasTween = true)
		{
			if (m_inventorySlotGroup != null)
			{
				// The frame's target is the group's local position plus the chosen slot's local
				// position within the group.
				Vector3 destPos = m_inventorySlotGroup.gameObject.transform.localPosition + m_slotInsts[(int)_currentPageSelectedSlotIdx].transform.localPosition;
				if (hasTween)
				{
					// A 0.15 second tween slides the frame from wherever it is now.
					DOTween.To(() => { return m_View.selectedFrame.transform.localPosition; },
							x => { m_View.selectedFrame.transform.localPosition = x; },
							destPos, 0.15f);
				}
				else
				{
					m_View.selectedFrame.transform.localPosition = destPos;
				}
			}
		}

		private void OnInventoryDataChange(params object[] data)
		{
			if (_currentPlayer != null)
			{
				// No argument, or -1, means every slot changed. Any other value is the one slot
				// index to refresh.
				if (data.Length == 0 || (int)data[0] == -1)//刷新全部
				{
					refreshInventoryDat();
				}
				else
				{
					int changeId = (int)data[0];
					ItemBase[] _itembases = _currentPlayer.GetInventory().GetAllItemSlots();
					if (changeId != -1)
					{
						ItemBase tempItemBase = _itembases[changeId];
						UIInventorySlot tempInventorySlot = m_slotInsts[changeId];
						tempInventorySlot.setData(tempItemBase);
					}

				}
				// Re-running the selection handler rebroadcasts the selected slot's item, because
				// that item may have been changed by the update.
				OnSlotButtonClick(_currentPageSelectedSlotIdx);
			}
		}

		private void refreshInventoryDat()
		{
			ItemBase[] _itembases = _currentPlayer.GetInventory().GetAllItemSlots();
			// Fills MAX_SLOTS_LV0 slots, so both the item array and the widget list need at least
			// that many entries.
			for (uint i = 0; i < Inventory.MAX_SLOTS_LV0; i++)
			{
				ItemBase tempItemBase = _itembases[i];
				UIInventorySlot tempInventorySlot = m_slotInsts[(int)i];
				tempInventorySlot.setData(tempItemBase);
			}
		}

		private void dispatchSelectEvent()
		{
			if (_currentPlayer != null)
			{
				Inventory pInventory = _currentPlayer.GetInventory();
				// The inventory's selection is set before the broadcast, so listeners that read it
				// see the new slot.
				pInventory.Select((int)_currentPageSelectedSlotIdx);
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.INVENTORY_CHANGE_SELECT, _currentPageSelectedSlotIdx);			
			}
		}

		private void OnPlayerGoldChange(params object[] data)
		{
			// The event carries the new gold in data[0] and the owning player in data[1]; changes
			// for other players are ignored.
			Player targetPlayer = (Player)data[1];
			if (targetPlayer == _currentPlayer)
			{
				_targetGold = (int)data[0];

				float l_keepTime = 1f;
				// Small changes animate faster. Going from 100 to 110 differs by 10 and takes 0.5
				// seconds, while 100 to 500 takes 1 second.
				if (Mathf.Abs(_targetGold - _currentGold) < 20)
				{
					l_keepTime = 0.5f;
				}

				Tween numUpTween = DOTween.To(() => { return _currentGold; },
							           x => { _currentGold = x; },
							           _targetGold, l_keepTime);
				// Each tween step writes the interpolated value to the label, so the number counts
				// up or down visibly.
				numUpTween.OnUpdate (() => {
					UpdateMoney(_currentGold);
				});
			}
		}

		private void UpdateMoney(int num)
		{
			// Keeps _currentGold in step with the label, so the next tween starts from the value
			// that is on screen.
			_currentGold = num ;
			m_View.LabelMyMoney.text = _currentGold.ToString();
		}

		void OnSplitOneClick() 
		{
			// The split piece needs an empty slot, so a full inventory shows a floating message
			// instead.
			if (_currentPlayer.GetInventory().IsFull()) 
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, TsiU.TSingleton<SolneZa.LocManager>.instance.DoLoc("WTXT_INVENTORY_FULL"));
				return;
			}
			
			ItemEntity selectedItem = _currentPlayer.GetInventory().GetCurrentSelectItem ();
			
			// A single item cannot be split, and an empty selection has nothing to split.
			if (selectedItem == null || selectedItem.GetCount() == 1) 
			{
				return;
			}
			
			// One unit is taken off the selected stack and placed in an empty slot, then the
			// selected slot is reported as changed.
			ItemEntity item_seperate = selectedItem.SeperateFromFront (1);
			
			_currentPlayer.GetInventory().AddItemToEmpty(item_seperate);
			
			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, (int)_currentPageSelectedSlotIdx);
		}

		/// <summary>
		/// Sound played on every slot selection.
		/// </summary>
		private SolneZa.ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;
		/// <summary>
		/// Index of the selected slot. It indexes both the widget list and the inventory's item
		/// array.
		/// </summary>
		private uint _currentPageSelectedSlotIdx;
		private Player _currentPlayer;
		/// <summary>
		/// Gold value currently shown; it is the starting point for the next count tween.
		/// </summary>
		private int _currentGold;
		private int _targetGold;
	}
}
