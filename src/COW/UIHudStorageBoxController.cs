/*
 * Shows the contents of one storage furniture as a grid of inventory slots and lets items move
 * between that box and the local player's inventory through clicks and drags. setTargetBoxHolder
 * must run after OnUIInit. It stores the box in the static CURRENT_FURNITURE_BOX, which every slot
 * handler reads without a null check, builds the grid once, fills it and places the selection
 * frame. While the UI is open, STORAGE_BOX_DATA_CHANGED events redraw single slots and mark the
 * box as changed. On destroy, a marked box and the player are pushed to the server and the static
 * box reference is cleared.
 */
using System.Collections.Generic;
using SolneZa;
using UnityEngine;
using Winter;

namespace COW
{
	public class UIHudStorageBoxController : UIBaseController
	{
		private HudStorageBoxView m_View;
		private List<UIInventorySlot> m_slotInsts = new List<UIInventorySlot>(); //背包里所有格子物品的脚本列表
		private UIInventorySlotGroup m_inventorySlotGroup;//Slot group
		private uint _currentPageSelectedSlotIdx;//当前选中的格子的id
		private Player _currentPlayer;//当前控制器监控的目标

		//对应打开的储物柜个体
		public static FurnitureHolder CURRENT_FURNITURE_BOX;
		/// <summary>
		/// Panel found under this UI; its depth is raised while a slot is dragged and put back when
		/// the drag ends.
		/// </summary>
		private UIPanel _viewGroupPanel;
		/// <summary>
		/// Depth restored after a drag; 15 is kept only when OnUIInit finds no UIPanel, and in that
		/// case drag end does nothing.
		/// </summary>
		private int _viewGroupPanelOriginDepth = 15;

		/// <summary>
		/// Set by any storage box change event and checked on destroy to decide whether the player
		/// and the box are sent to the server.
		/// </summary>
		private bool FurnitureBoxChangeEverHappended = false;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UIHUDSTORAGEBOX;
		}

		protected override void OnUIInit()
		{
			base.OnUIInit();
			m_View = CreateView<HudStorageBoxView>();
			_viewGroupPanel = gameObject.GetComponentInChildren<UIPanel>();
			if(_viewGroupPanel != null)
            {
				_viewGroupPanelOriginDepth = _viewGroupPanel.depth;
            }
			
			m_inventorySlotGroup = gameObject.GetComponentInChildren<UIInventorySlotGroup>();
		
		}

		protected override void OnUIOpen()
		{
			base.OnUIOpen();
			// The player is looked up only on the first open and reused on later opens.
			if(_currentPlayer == null)
            {
				_currentPlayer = GameFacade.CurrentLocalPlayer();
			}

			// Paired with the unregister in OnUIDestory, so slot redraws only happen while this UI
			// exists.
			GameFacade.CurrentGameEventDispatcher().RegisterEvent(SolneZa.EventID.STORAGE_BOX_DATA_CHANGED, OnStorageboxDataChange);
		}

		protected override void OnUIDestory()
		{
			base.OnUIDestory();
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(SolneZa.EventID.STORAGE_BOX_DATA_CHANGED, OnStorageboxDataChange);

			// Both pushes happen only if a change event arrived; resetting the flag means a later
			// close without changes sends nothing.
			if (FurnitureBoxChangeEverHappended)
			{
				SaveLoadManager.instance.PushPlayerInfo2Server(_currentPlayer);
				SaveLoadManager.instance.PushStorageBox2Server(CURRENT_FURNITURE_BOX);
				FurnitureBoxChangeEverHappended = false;
			}

			// After this, setTargetBoxHolder must be called again before any slot is used, since
			// the handlers dereference the static box directly.
			if (CURRENT_FURNITURE_BOX != null)
            {
				CURRENT_FURNITURE_BOX = null;
            }
		}

		public void setTargetBoxHolder(FurnitureHolder furniture)
		{
			CURRENT_FURNITURE_BOX = furniture;
			// Order matters: slots must exist before refreshInventoryDat fills them and before the
			// frame is moved onto the selected slot.
			createSlotInsts();
			refreshInventoryDat();
			refreshSelectedFrameDisplay(false);		//进游戏后第一个格子闪光显示	
			refreshDetailInfo();
		}

		//创建所有格子实例并注册点击事件
		private void createSlotInsts()
		{
			if (m_inventorySlotGroup != null)
			{
				// The grid is built only once, so later calls keep the existing slots even if the
				// new box has a different Capacity.
				if (m_slotInsts.Count == 0)
				{
					// The group's template slot becomes slot 0, so cloned slots in the first row
					// start one horizontal gap to its right.
					Vector3 first_pos = m_inventorySlotGroup.slotInst.gameObject.transform.localPosition;
					Vector3 cur_pos = first_pos + new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0, 0);
					// Rows are rounded up and every row is filled to slot_per_group. For example,
					// Capacity 10 with 4 per row gives 3 rows and 12 slot objects, because
					// slot_idx is compared with Capacity only at the start of each row.
					uint num_of_rows = (uint)Mathf.CeilToInt(CURRENT_FURNITURE_BOX.Capacity / (float)m_inventorySlotGroup.slot_per_group);
					for (uint slot_idx = 0, row_idx=0; row_idx < num_of_rows && slot_idx<CURRENT_FURNITURE_BOX.Capacity; row_idx++)
					{
						for (uint slot_item_idx = 0; slot_item_idx < m_inventorySlotGroup.slot_per_group; slot_item_idx++)
						{
							UIInventorySlot uInventorySlot;
							if (slot_item_idx == 0 && row_idx == 0)
							{
								uInventorySlot = m_inventorySlotGroup.slotInst;
							}
							else
							{
								// The clone is first placed in world space at cur_pos, then
								// re-parented under the group and given cur_pos again as its local
								// position.
								uInventorySlot = GameObject.Instantiate(m_inventorySlotGroup.slotInst, cur_pos, Quaternion.identity) as UIInventorySlot;
								uInventorySlot.transform.parent = m_inventorySlotGroup.gameObject.transform;
								uInventorySlot.transform.localPosition = cur_pos;
								uInventorySlot.transform.localScale = m_inventorySlotGroup.slotInst.transform.localScale;//change scale so it fits in the grid
								cur_pos += new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0, 0);
							}
							uInventorySlot.posIdx = slot_idx;		//the position of the items is the same with the index of slot, if there is no item, the index is increasecd as normal
							uInventorySlot.setIndex(slot_idx);		//注入脚本是个全局变量，点击时需要显示目前点击的是哪个slot，index 就是哪个slot
							uInventorySlot.name = "slotInst_" + slot_idx;

							//物品可以拖动至储物柜
							UIItemSlotDragDropContainer dragDropContainer = uInventorySlot.GetComponentInChildren<UIItemSlotDragDropContainer>();
							if (dragDropContainer != null)
							{
								dragDropContainer.isStorageBox = true;
							}
							m_slotInsts.Add(uInventorySlot);
							slot_idx++;                     // slot_idx is the index for data
						}
						//新的一行
						cur_pos.x = first_pos.x;
						// With the x reset above, each new row starts at the template's x and one
						// vertical gap lower.
						cur_pos += new Vector3(0, -m_inventorySlotGroup.gap_y_per_slot, 0);
					}

					for (uint i = 0; i < m_slotInsts.Count; i++)
					{
						UIInventorySlot slot = m_slotInsts[(int)i];

						//点击后显示在边框上		
						EventDelegate slotBtnClickHandler = new EventDelegate(this, "OnSlotButtonClick");
						// NGUI binds these handlers by method name, so the target methods must
						// keep their names and a single uint parameter; parameters[0] fixes each
						// slot's index i.
						slotBtnClickHandler.parameters[0] = new EventDelegate.Parameter(i);
						slot.GetComponent<UIButton>().onClick.Add(slotBtnClickHandler);

						//点击拖动渲染颜色的不同
						EventDelegate slotBtnStartDragHandler = new EventDelegate(this, "OnSlotBtnStartDrag");
						slotBtnStartDragHandler.parameters[0] = new EventDelegate.Parameter(i);
						slot.GetComponent<UIInventoryDragSlot>().onDragStart.Add(slotBtnStartDragHandler);

						EventDelegate slotSlotBtnEndDragHandler = new EventDelegate(this, "OnSlotBtnEndDrag");
						slotSlotBtnEndDragHandler.parameters[0] = new EventDelegate.Parameter(i);
						slot.GetComponent<UIInventoryDragSlot>().onDragEnd.Add(slotSlotBtnEndDragHandler);

						//从储物柜拖动输出到人物背包
						EventDelegate slotItemDragDropHandler = new EventDelegate(this, "OnSlotItemBtnDragDrop");
						slotItemDragDropHandler.parameters[0] = new EventDelegate.Parameter(i);
						slot.GetComponent<UIInventoryDragSlot>().onItemDrop.Add(slotItemDragDropHandler);
					}
				}
			}
		}

		//View event
		private void OnCloseClick()
		{
			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HIDE_STORAGEBOX_UI);
		}

		//点击卖出
		private void OnSellClick()
		{
			ShopManager.Instance.SellBySlot((int)_currentPageSelectedSlotIdx);

		}


		//点击格子
		public void OnSlotButtonClick(uint idx)
		{
			// Clicks on slots past Capacity are ignored; such slots exist when the last row is not
			// full.
			if (idx >= CURRENT_FURNITURE_BOX.Capacity)
			{
				return;
			}
			_currentPageSelectedSlotIdx = idx;  //更改被选中的idx
			refreshSelectedFrameDisplay();
			dispatchSelectEvent();
			refreshDetailInfo();
		}

		public void OnSlotBtnStartDrag(uint idx)
		{
			if (_viewGroupPanel != null)
			{
				// Raises the panel so the dragged item draws above other UI; OnSlotBtnEndDrag
				// restores the saved depth.
				NGUITools.BringForward(_viewGroupPanel.gameObject);
			}
			else
			{
				Debug.LogWarning("========You should put all UI elements in a UIpanel========" + m_View.ToString());
			}

		}

		public void OnSlotBtnEndDrag(uint idx)
		{
			if (_viewGroupPanel != null)
			{
				_viewGroupPanel.depth = _viewGroupPanelOriginDepth;
			}
		}

		//拖放
		public void OnSlotItemBtnDragDrop(uint idx)
		{
			// idx is the box slot that receives the drop; originIdx is the posIdx of the slot
			// being dragged.
			int originIdx = (int)UIInventoryDragSlot.DRAG_TARGET.GetComponent<UIInventorySlot>().posIdx;

			//拖至自己的背包
			if (UIInventoryDragSlot.DRAG_TARGET is UIItemSlotDragDropContainer)
			{
				//进背包
				if ((UIInventoryDragSlot.DRAG_TARGET as UIItemSlotDragDropContainer).isStorageBox)
				{
					// Dropping one box slot on another swaps them, and dropping a slot on itself
					// does nothing.
					if ((int)idx != originIdx)	//不是自己
					{
						CURRENT_FURNITURE_BOX.Swap((int)idx, originIdx);
					}
				}
				//出背包
				else
				{
					// Otherwise the dragged slot is read from the player's inventory: selfItem is
					// at originIdx and boxItem at the target box slot.
					ItemBase selfItem = _currentPlayer.GetInventory().GetBySlot(originIdx);
					ItemBase boxItem = CURRENT_FURNITURE_BOX.GetBySlot((int)idx);
					// With an empty inventory slot, the box item is moved into it, which pulls
					// that item out of the box.
					if (selfItem == null)
					{
						CURRENT_FURNITURE_BOX.RemoveItem(boxItem);
						_currentPlayer.GetInventory().SetItemDirect(boxItem ,originIdx);
					}
					//两个物品都存在
					else
					{				
						//都是可堆叠的
						if (boxItem != null && selfItem.GetDataID()==boxItem.GetDataID())
						{
							//不可堆叠的先调换位置
							if (!boxItem.IsFoldable())
							{
								// Same item type but not stackable, so the two items trade places.
								_currentPlayer.GetInventory().SetItemDirect(boxItem, originIdx);
								CURRENT_FURNITURE_BOX.SetItemDirect(selfItem, (int)idx);
							}
							else
							{
								ItemEntity from = boxItem as ItemEntity;
								ItemEntity to = selfItem as ItemEntity;
								// The box item is folded into the player's item. On success, the
								// box slot is emptied if its count reached zero; otherwise only
								// that box slot is redrawn.
								if (to.Fold(from))
								{
									//原物件没东西了
									if (from.GetCount() == 0)
									{
										CURRENT_FURNITURE_BOX.RemoveItem(boxItem);
									}
									//原物件不要紧
									else
									{
										GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.STORAGE_BOX_DATA_CHANGED,(int)idx);
									}

									//不管弹不弹上去，武器栏的数量一定变化了
									GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.PLAYER_PACK_SINGLE_ICON_CHANGE, originIdx);
								}
							}

						}
						//不可堆叠的先调换位置
						else
						{
							// Different item types or an empty box slot lead to a swap, and the
							// inventory slot may receive null.
							_currentPlayer.GetInventory().SetItemDirect(boxItem, originIdx);
							CURRENT_FURNITURE_BOX.SetItemDirect(selfItem, (int)idx);
						}
					}
				}
			}
		}


		//刷新选中的绿色框框的设置
		private void refreshSelectedFrameDisplay(bool hasTween=true)
		{
			if (m_slotInsts.Count > 0)
			{
				// The frame's target is the group's local position plus the slot's local position;
				// _currentPageSelectedSlotIdx must be below the number of slot objects.
				Vector3 destPosition = m_inventorySlotGroup.gameObject.transform.localPosition +
										m_slotInsts[(int)_currentPageSelectedSlotIdx].transform.localPosition;

				// Clicks tween the frame over 0.15 seconds, while the first placement from
				// setTargetBoxHolder snaps it.
				if (hasTween)
				{
					//绿色框移动
					DG.Tweening.DOTween.To(() => m_View.selectedFrame.transform.localPosition, 
											(x) => m_View.selectedFrame.transform.localPosition = x, destPosition, 0.15f);
				}
				else
				{
					m_View.selectedFrame.transform.localPosition = destPosition;
				}
			}
		}

		private void OnStorageboxDataChange(params object[] data)
        {
			// Any change marks the box for upload on destroy, even when no player is set.
			FurnitureBoxChangeEverHappended = true;

			if (_currentPlayer != null)
			{
				// data[0] is the changed slot index; -1 means the whole box, which is only logged
				// and redraws no slots.
				int idx = (int)data[0];
				if (idx != -1)
				{
					ItemBase[] items = CURRENT_FURNITURE_BOX.GetAllItemSlots();
					ItemBase item = items[idx];
					UIInventorySlot slotInst = m_slotInsts[idx];
					slotInst.setData(item);
				}
				else
				{
					Debug.Log("refresh all item in storage box==============");
				}
			}
		}

		//第一次初始化背包数据
		private void refreshInventoryDat()
		{
			ItemBase[] items = CURRENT_FURNITURE_BOX.GetAllItemSlots();
			// Reads Capacity entries from both the item array and the slot list; slots beyond
			// Capacity keep whatever data they already had.
			for (uint i = 0; i < CURRENT_FURNITURE_BOX.Capacity; i++)
			{
				ItemBase tmp_item = items[i];
				UIInventorySlot slotInst = m_slotInsts[(int)i];
				slotInst.setData(tmp_item);
			}
		}

		private void dispatchSelectEvent()
		{
			if (_currentPlayer != null)
			{
				ItemBase item = CURRENT_FURNITURE_BOX.GetAllItemSlots()[_currentPageSelectedSlotIdx];

			}
		}

		private void refreshDetailInfo()
		{
			ItemBase[] itemDat = CURRENT_FURNITURE_BOX.GetAllItemSlots();
			if (itemDat.Length > 0)
			{
			}
		}
	}
}
