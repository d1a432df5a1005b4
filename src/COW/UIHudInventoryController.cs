/*
 * Drives the in-game HUD: a paged hotbar of inventory slots, the HP, SP and experience bars, an
 * animated gold counter, the charge bar for the two action buttons, and short-lived popups for
 * level-ups, fishing results, floating system text, world tips and surveys. OnUIInit builds the
 * view, the slot instances and the button wiring; OnUIOpen seeds player state through
 * initPlayerInfo and subscribes to game events, which OnUIDestory unsubscribes. Selection is the
 * pair _currentPage and _currentPageSelectedSlotIdx, flattened to page * slot_per_group + index to
 * read items or call Inventory.Select, and split back by division and remainder when a selection
 * event arrives. Update polls the charge progress, tip validity and the survey queue, while
 * LateUpdate polls HP, SP, level and experience against cached values.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Winter;
using SolneZa;
using TsiU;

namespace COW
{
	/// <summary>
	/// The base class supplies the OnUIInit, OnUIOpen and OnUIDestory hooks overridden below; this
	/// controller does its one-time widget setup in the first and its event subscriptions in the
	/// other two.
	/// </summary>
	public class UIHudInventoryController : SolneZa.UIBaseController
	{
        
		/// <summary>
		/// Created in OnUIInit. Every handler reaches its widgets through this, so no event may be
		/// handled before OnUIInit has run.
		/// </summary>
		private HudInventoryView	m_View;
		/// <summary>
		/// Component on the same GameObject that supplies the template slot, slot_per_group,
		/// group_count and the horizontal gap used to lay out the clones.
		/// </summary>
		private UIInventorySlotGroup m_inventorySlotGroup;
		/// <summary>
		/// One instance per visible slot, reused for every page: instance i shows inventory item
		/// page * slot_per_group + i.
		/// </summary>
		private List<UIInventorySlot> m_slotInsts = new List<UIInventorySlot>();
		/// <summary>
		/// Local position of the template slot at init; its y is where a slot is tweened back to
		/// when it loses the selection.
		/// </summary>
		private Vector3 _originalSlotPos;
		private float _selectedSlotOffsetY;

		/// <summary>
		/// Slot whose background is currently highlighted, so the next selection can unhighlight it
		/// first.
		/// </summary>
		private UIInventorySlot currentSelectSlotInst;
		/// <summary>
		/// Zero-based page of the hotbar; unsigned, like the slot index below, so all index
		/// arithmetic stays in UInt32.
		/// </summary>
		private UInt32 _currentPage;
		private UInt32 _currentPageSelectedSlotIdx;

		private Player _currentPlayer;
		/// <summary>
		/// _currentGold is the number on screen and is tweened toward _targetGold, the latest total
		/// received.
		/// </summary>
		private int _currentGold;
		private int _targetGold;

		/// <summary>
		/// Game time of the last press on either action button; the matching release subtracts it
		/// to get the hold duration.
		/// </summary>
		private float m_ChargeStartTime;

		
		//currency-effect
		private GameObject fly2DCoinPrefabRes;

		//levelup
		private Sequence _levelupSequence;
		/// <summary>
		/// Kept so that a new fishing result or system message can kill the running sequence and
		/// restart rather than overlap it.
		/// </summary>
		private Sequence _fishingResultSequence;
		private Sequence _systemInfoSequence;

		/// <summary>
		/// Cached stats start at -1 and are seeded by initPlayerInfo; UpdateInfo compares them with
		/// the player each frame and redraws a bar only when a value differs.
		/// </summary>
		private int _lastHp = -1;
		private int _lastSp = -1;
		
		private int _lastLV = -1;
		private int _lastExp = -1;

		/// <summary>
		/// False while OnUIInit and OnUIOpen run, so selections made during setup happen without
		/// the click sound.
		/// </summary>
		private bool _isUIInited = false;

		private SolneZa.ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;
		private SolneZa.ResourceID inventoryGroupChangeSFXresID = ResourceIDDef.SFX_INVENTORY_GROUP_SWITCH;
		private SolneZa.ResourceID levelUpSFXresID = ResourceIDDef.SFX_LEVELUP;

		/// <summary>
		/// Cleared by a HUD_PART_LOCK event that disables or hides the Inventory part;
		/// OnSlotButtonClick ignores clicks while it is false.
		/// </summary>
		private bool itemSlotBtnEnabled = true;

		/// <summary>
		/// Plays the quickTaskShow and quickTaskHide clips for the task panel.
		/// </summary>
		private Animation ani;

		private List<Vector3> groupArrowPos = new List<Vector3>();
		private List<Vector3>groupArrowRotation = new List<Vector3>();
		private string quickTaskClipName;


		/// <summary>
		/// Resource id under which this UI is registered for loading.
		/// </summary>
		public static SolneZa.ResourceID GetResourceID()
		{
			return ResourceIDDef.UIHUDINVENTORY;
		}
		
		
		/// <summary>
		/// One-time setup: it creates the view, clones the slots, hides every popup and binds the
		/// buttons. The order matters because createSlotInsts needs m_inventorySlotGroup and m_View
		/// to be set.
		/// </summary>
		protected override void OnUIInit()
		{
			base.OnUIInit();
			ani = GetComponent<Animation>();
			groupArrowPos.Add(new Vector3(378, 136, 0));
			groupArrowPos.Add(new Vector3(378, 112, 0));
			groupArrowPos.Add(new Vector3(378, 89, 0));
			
			groupArrowRotation.Add(new Vector3(0, 0, 0));
			groupArrowRotation.Add(new Vector3(0, 0, 0));
			groupArrowRotation.Add(new Vector3(0, 0, 0));
			
			m_View = this.CreateView<HudInventoryView>();
			// Loaded once here and cloned for each flying coin in OnAddGoldHandle.
			fly2DCoinPrefabRes = TSingleton<SolneZa.ResourceManager>.instance.GetResource(ResourceIDDef.UI_FLY2DCOIN) as GameObject;

			// Kept hidden and fully transparent until onFlyCoinComplete shows the "+N" gain.
			m_View.changeMoneyLabel.SetVisible(false);
			m_View.changeMoneyLabel.alpha = 0.0f;
			m_inventorySlotGroup = gameObject.GetComponent<UIInventorySlotGroup>();
			_originalSlotPos = m_inventorySlotGroup.slotInst.transform.localPosition;

			m_View.inventorySelectedShadow.enabled = false;
			createSlotInsts();
			
			m_View.fishingResultGroup.SetVisible(false);
			m_View.levelupInfoGroup.SetVisible(false);
			m_View.chargeGroup.gameObject.SetActive(false);

			// Made transparent instead of hidden, because OnSystemInfoHandle shows it by tweening
			// alpha alone.
			m_View.systemInfoGroup.alpha = 0.0f;
			
			m_View.fishingFleeGroup.SetVisible(false);
			
			m_View.feedbackGroup.SetVisible(false);
			
			EventDelegate.Add(m_View.btnNextGroup.onClick, OnNextGroupBtnClick);

			// Press and release are bound separately because the press starts a charge and the
			// release fires with the time held; a plain click could not give that duration.
			UIEventTrigger btnATrigger = m_View.btnActionA.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(btnATrigger.onPress, OnBtnAPress);
			EventDelegate.Add(btnATrigger.onRelease, OnBtnARelease);
			UIEventTrigger btnBTrigger = m_View.btnActionB.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(btnBTrigger.onPress, OnBtnBPress);
			EventDelegate.Add(btnBTrigger.onRelease, OnBtnBRelease);
			EventDelegate.Add(m_View.BtnBackToHome.onClick, OnBtnBackHomeClick);
			
			// The fold button opens the task panel through OnBtnTaskUnfoldClick and the unfold
			// button closes it through OnBtnTaskFoldClick.
			EventDelegate.Add(m_View.btnTaskFold.onClick, OnBtnTaskUnfoldClick);
			EventDelegate.Add(m_View.btnTaskUnFold.onClick, OnBtnTaskFoldClick);
			
			EventDelegate.Add(m_View.btnGoToFeedback.onClick, OnBtnGotoSurveyClick);
			EventDelegate.Add(m_View.btnCancelFeedback.onClick, OnBtnCancelSurveyClick);

			// Starts transparent; OnTipActive fades it in and destoryTip or OnTipDestroy fades it
			// out.
			m_View.screenTipContainer.alpha = 0.0f;
		}
		
		
		
		/// <summary>
		/// Runs each time the HUD opens. initPlayerInfo must come before checkIsMyFarm, which reads
		/// _currentPlayer.IsStallOwner.
		/// </summary>
		protected override void OnUIOpen()
		{
			
			_isUIInited = false;
			base.OnUIOpen();
		
			initPlayerInfo();
			
			// The task panel starts folded and the scene info group starts hidden; checkIsMyFarm
			// then turns the scene info back on if it applies.
			m_View.btnTaskFold.gameObject.SetActive(true);
			m_View.taskFullContainer.SetActive(false);
			m_View.currentSceneInfoGroup.gameObject.SetActive(false);
			checkIsMyFarm();

			// Builds year, month and day with " / " between them and no zero padding, so a
			// single-digit month or day shows as one digit.
			m_View.dateLabel.text = DateTime.Now.Year.ToString()   + " / " + DateTime.Now.Month.ToString()  +" / " + DateTime.Now.Day.ToString();

			
			//evt
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.ITEM_INVENTORY_SLOT_CHANGE, OnInventoryDataChange);
			// Every RegisterEvent in this method has a matching UnRegisterEvent in OnUIDestory; an
			// event added here needs its removal added there as well.
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.PLAYER_JOIN_DONE, OnAddPlayer);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.INVENTORY_CHANGE_SELECT, OnSelectedItemChange);
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.HUD_PART_LOCK, OnPlayerControllerLock);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.INVENTORY_SELECT_TOGGLE, OnToggleHomeControllerLimit);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.ToggleTiltShift, OnToggleTiltShift);
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.GOLD_WITH_SELF, OnPlayerGoldChange);			
			
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.PLAYER_CHARGE_START, OnChargeStart);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.PLAYER_CHARGE_END, OnChargeEnd);
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.UI_SHOW_SPAWN_2DGOLD, OnFlying2DGoldHandle);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.ADD_GOLD, OnAddGoldHandle);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.PLAYER_LEVEL_UP, OnPlayerLevelUpHandle);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.PLAYER_FISHING_END, OnPlayerFishingEndHandle);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.FLOATING_TEXT, OnSystemInfoHandle);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint) EventID.EXPLORE_LEVEL_GENERATED, OnShowExploreLevelHandle);

			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.TIP_ACTIVE, OnTipActive);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.TIP_DESTROY, OnTipDestroy);

			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.PLAYER_FISHING_STRUGGLING, OnPlayerFishingStruggling);
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.STALL_SHOW_END, OnPlayerShopOwnerStateChanged);
			
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.GAME_TASK_ADD, OnPlayerTasksChanged);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.TRIGGER_IN_GAME_SURVEY, OnTrySurveyPage);
			
			
			// From here on, slot and page changes play their sounds.
			_isUIInited = true;
			
			// Does nothing unless the task detail panel is open, which it is not right after
			// OnUIOpen folds it.
			RefreshPlayerTasks();
		}

		/// <summary>
		/// Removes the same handlers that OnUIOpen registered, so the dispatcher holds no delegates
		/// to this destroyed UI.
		/// </summary>
		protected override void OnUIDestory()
		{
			base.OnUIDestory();

			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.ITEM_INVENTORY_SLOT_CHANGE, OnInventoryDataChange);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_JOIN_DONE, OnAddPlayer);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.INVENTORY_CHANGE_SELECT, OnSelectedItemChange);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.HUD_PART_LOCK, OnPlayerControllerLock);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.INVENTORY_SELECT_TOGGLE, OnToggleHomeControllerLimit);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.ToggleTiltShift, OnToggleTiltShift);
			
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
			
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_CHARGE_START, OnChargeStart);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_CHARGE_END, OnChargeEnd);
			
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.UI_SHOW_SPAWN_2DGOLD, OnFlying2DGoldHandle);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.ADD_GOLD, OnAddGoldHandle);

			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_LEVEL_UP, OnPlayerLevelUpHandle);

			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint) EventID.PLAYER_FISHING_END, OnPlayerFishingEndHandle);

			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint) EventID.FLOATING_TEXT, OnSystemInfoHandle);
			
			 GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.EXPLORE_LEVEL_GENERATED, OnShowExploreLevelHandle);
			 GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.TIP_ACTIVE, OnTipActive);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.TIP_DESTROY, OnTipDestroy);

			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_FISHING_STRUGGLING, OnPlayerFishingStruggling);
			
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.STALL_SHOW_END, OnPlayerShopOwnerStateChanged);
			
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.GAME_TASK_ADD, OnPlayerTasksChanged);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.TRIGGER_IN_GAME_SURVEY, OnTrySurveyPage);
		}
		
		
		/// <summary>
		/// Caps the coin sprites per gold gain: a gain of 3 spawns 3 coins, and a gain of 250
		/// spawns 10.
		/// </summary>
		private UInt32 maxFlyCoinAmount = 10;
		

			
		
		/// <summary>
		/// Local Y positions of the banner panel: it jumps to 577 off screen, drops to 200 and then
		/// returns to 577.
		/// </summary>
		private float _levelupPanelStartPos = 577f;
		private float _levelupPanelEndPos = 200f;

		/// <summary>
		/// data[0] is a HUDParts bitmask and data[1] an EHudPartState. Each flag is tested on its
		/// own, so one event can change several parts. Enable shows a part and makes it usable,
		/// Disable shows it but makes it inert, and any other state hides it. For example,
		/// Inventory|UseButton with Disable leaves the slots visible but ignores their clicks, and
		/// leaves button B visible but not enabled.
		/// </summary>
		private void OnPlayerControllerLock(object[] data)
		{
			UInt32 targetPart = (UInt32)data[0];

			EHudPartState targetState = (EHudPartState)data[1];

			if (HUDParts.HasFlag(targetPart, HUDParts.Inventory))
			{
				if (targetState == EHudPartState.Enable)
				{
					m_View.btnNextGroup.SetVisible(true);
					m_View.itemSlotGroup.SetActive(true);
					itemSlotBtnEnabled = true;
				}
				else if (targetState == EHudPartState.Disable)
				{
					m_View.btnNextGroup.SetVisible(true);
					m_View.itemSlotGroup.SetActive(true);
					itemSlotBtnEnabled = false;
				}
				else
				{
					m_View.btnNextGroup.SetVisible(false);
					m_View.itemSlotGroup.SetActive(false);
					itemSlotBtnEnabled = false;
				}
			}
			// Pick and Use buttons follow the same three-way rule, using isEnabled in place of
			// itemSlotBtnEnabled.
			if (HUDParts.HasFlag(targetPart, HUDParts.PickButton))
			{
				if (targetState == EHudPartState.Enable)
				{
					m_View.btnActionA.isEnabled = true;
					m_View.btnActionA.SetVisible(true);
				}
				else if (targetState == EHudPartState.Disable)
				{
					m_View.btnActionA.isEnabled = false;
					m_View.btnActionA.SetVisible(true);
				}
				else
				{
					m_View.btnActionA.isEnabled = false;
					m_View.btnActionA.SetVisible(false);
				}
			}
			if (HUDParts.HasFlag(targetPart, HUDParts.UseButton))
			{
				if (targetState == EHudPartState.Enable)
				{
					m_View.btnActionB.isEnabled = true;
					m_View.btnActionB.SetVisible(true);
				}
				else if (targetState == EHudPartState.Disable)
				{
					m_View.btnActionB.isEnabled = false;
					m_View.btnActionB.SetVisible(true);
				}
				else
				{
					m_View.btnActionB.isEnabled = false;
					m_View.btnActionB.SetVisible(false);
				}
			}
			
			// The top side has no inert state: Enable and Disable both show the money, character
			// and task groups.
			if (HUDParts.HasFlag(targetPart, HUDParts.TopSide))
			{
				if (targetState == EHudPartState.Enable)
				{
					m_View.moneyGroup.gameObject.SetActive(true);
					m_View.characterInfoGroup.gameObject.SetActive(true);
					m_View.taskContainer.SetActive(true);

				}
				else if (targetState == EHudPartState.Disable)
				{
					m_View.moneyGroup.gameObject.SetActive(true);
					m_View.characterInfoGroup.gameObject.SetActive(true);
					m_View.taskContainer.SetActive(true);
				}
				else
				{
					m_View.moneyGroup.gameObject.SetActive(false);
					m_View.characterInfoGroup.gameObject.SetActive(false);
					m_View.taskContainer.SetActive(false);
				}
			}
		}

		/// <summary>
		/// data[0] is a bool for home mode. The player is looked up lazily here, through
		/// initPlayerInfo so the HUD is seeded too, and a null player at this point throws on
		/// GetHoldGroup.
		/// </summary>
		private void OnToggleHomeControllerLimit(object[] data)
		{
			initPlayerInfo();

			bool isHoldingBuilding = _currentPlayer.GetHoldGroup().IsHoldingBuilding();
			bool isHoldingAnimal = _currentPlayer.GetHoldGroup().IsHoldingAnimal();

			bool inHomeMode = (bool) data[0];

			m_View.container.SetActive(inHomeMode);
			
			
			m_View.btnActionB.SetVisible(!isHoldingAnimal);
			if (inHomeMode || !isHoldingBuilding)
			{
				m_View.btnActionB.SetButtonSpriteName("actionBtnBg_action");
			}
			else
			{
				m_View.btnActionB.SetButtonSpriteName("actionBtnBg_stop");
			}
		}

		/// <summary>
		/// The first slot is the template itself and the rest are clones placed gap_x_per_slot
		/// apart. With a gap of 80 and 5 slots per group, the local x offsets are 0, 80, 160, 240
		/// and 320. The Count check keeps a second call from cloning again.
		/// </summary>
		private void createSlotInsts()
		{
			if (m_inventorySlotGroup != null && m_slotInsts.Count == 0)
			{
				
				var tempPos = m_inventorySlotGroup.slotInst.gameObject.transform.localPosition + new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0, 0);			
				for (UInt32 i = 0; i < m_inventorySlotGroup.slot_per_group; i++)
				{

					UIInventorySlot tempInst = null;
					if (i == 0)
					{
						tempInst = m_inventorySlotGroup.slotInst;
					}
					else
					{
						// Instantiate treats tempPos as a world position, so the clone is
						// re-parented and its localPosition is then set to the same value in the
						// parent's space.
						tempInst = GameObject.Instantiate(m_inventorySlotGroup.slotInst, 
							tempPos,
							Quaternion.identity);
						tempInst.transform.localScale = m_inventorySlotGroup.slotInst.transform.localScale;
						tempInst.transform.SetParent(m_inventorySlotGroup.slotInst.transform.parent);
						tempInst.transform.localPosition = tempPos;
						tempPos += new Vector3(m_inventorySlotGroup.gap_x_per_slot, 0, 0);
					}

					tempInst.posIdx = i;
					tempInst.setIndex(i);
					tempInst.name = "slotInst_" + i;
					
					this.m_slotInsts.Add(tempInst);
				}
                //On Init choose the first item
				this.OnSlotButtonClick(0);
			}
			

			// Binds each button by the method name "OnSlotButtonClick", with its fixed slot index
			// 0..n-1 as the parameter, so the index is independent of the page and renaming that
			// method breaks the binding.
			for (UInt32 i = 0; i < this.m_slotInsts.Count; i++)
			{
				UIInventorySlot inst = this.m_slotInsts[(int) i];
				EventDelegate newEvent = new EventDelegate(this, "OnSlotButtonClick");
				newEvent.parameters[0] = new EventDelegate.Parameter(i);
				inst.GetComponent<UIButton>().onClick.Add(newEvent);
			}

		}

		/// <summary>
		/// A player joining can be the first moment the local player exists, so the HUD is seeded
		/// then if OnUIOpen was too early.
		/// </summary>
		private void OnAddPlayer(object[] data)
		{
			this.initPlayerInfo();
		}

		/// <summary>
		/// Seeds the HUD once, when the local player is first found; later calls return without
		/// doing anything. The cached stats are set to the current values so UpdateInfo does not
		/// redraw right away, and gold is written straight to the label with no count-up. For
		/// example, 30 HP out of 120 sets the HP bar to 0.25.
		/// </summary>
		private void initPlayerInfo()
		{
			if (_currentPlayer == null)
			{
				_currentPlayer = GameFacade.CurrentLocalPlayer();
				if (_currentPlayer != null)
				{
					_currentGold = _targetGold = _currentPlayer.Gold;
					m_View.moneyLabel.text = _currentGold.ToString();
					_lastHp = _currentPlayer.CurHP;
					_lastSp = _currentPlayer.CurSP;
					_lastLV = _currentPlayer.SkillSet.GetSkillLevel(EPlayerSkillType.Character);
					_lastExp = (int)_currentPlayer.SkillSet.GetSkillExp((int)EPlayerSkillType.Character);
					m_View.expBarSlider.value = _currentPlayer.SkillSet.GetLevelExpProgress((int)EPlayerSkillType.Character, _lastLV);
					m_View.playerNameLabel.text = _currentPlayer.NickName;
					m_View.hpBarSlider.value = (float)_lastHp / (float)_currentPlayer.MaxHP;
					m_View.spBarSlider.value = (float)_currentPlayer.CurSP / (float)_currentPlayer.MaxSP;
					this.refreshInventoryDat();
					if( _currentPlayer.IsStallOwner )
                    {
						m_View.BtnBackToHome.SetVisible(false);
                    }
				}
			}
		}

		/// <summary>
		/// The level label is written once, in the first LateUpdate after a player exists; later
		/// changes reach the label through OnPlayerLevelUpHandle.
		/// </summary>
		private bool isLvInfoInit=false;
		/// <summary>
		/// The charge bar, tip validity and survey queue are polled every frame.
		/// </summary>
		void Update()
		{
			this.ChargeUpdate();
			
			UpdatePendingSurvey();
		}
		
		/// <summary>
		/// Stats are polled in LateUpdate, after gameplay scripts have changed them during Update.
		/// </summary>
		private void LateUpdate()
		{
			this.UpdateInfo();
		}
		
		/// <summary>
		/// Each bar is recomputed only when its cached value differs from the player's. A level
		/// change also re-reads experience, because GetLevelExpProgress takes the level and the
		/// progress is measured within it.
		/// </summary>
		protected void UpdateInfo()
		{
			if (_currentPlayer != null)
			{
				if (_lastHp != _currentPlayer.CurHP)
				{
					_lastHp = _currentPlayer.CurHP;
					m_View.hpBarSlider.value = (float)_lastHp / (float)_currentPlayer.MaxHP;
				}
				if (_lastSp != _currentPlayer.CurSP)
				{
					_lastSp = _currentPlayer.CurSP;
					m_View.spBarSlider.value = (float)_lastSp / (float)_currentPlayer.MaxSP;
				}

				if (!isLvInfoInit)
				{
					isLvInfoInit = true;
					_lastLV = _currentPlayer.SkillSet.GetSkillLevel(EPlayerSkillType.Character);
					m_View.lvLabel.text = _lastLV.ToString();
				}
				
				
				if (_lastLV != _currentPlayer.SkillSet.GetSkillLevel(EPlayerSkillType.Character))
				{
					_lastLV = _currentPlayer.SkillSet.GetSkillLevel(EPlayerSkillType.Character);
					_lastExp = (int)_currentPlayer.SkillSet.GetSkillExp((int)EPlayerSkillType.Character);
					m_View.expBarSlider.value = _currentPlayer.SkillSet.GetLevelExpProgress((int)EPlayerSkillType.Character, _lastLV);
				}
				if (_lastExp != (int)_currentPlayer.SkillSet.GetSkillExp((int)EPlayerSkillType.Character))
				{
					_lastExp = (int)_currentPlayer.SkillSet.GetSkillExp((int)EPlayerSkillType.Character);
					m_View.expBarSlider.value = _currentPlayer.SkillSet.GetLevelExpProgress((int)EPlayerSkillType.Character, _lastLV);
				}
			}
		}
		
		/// <summary>
		/// An empty payload or -1 redraws the whole page; otherwise data[0] is a boxed int index
		/// into the full inventory. The item is read before the page check, so the index must lie
		/// inside the slot array. The slot is redrawn only when it is on the current page: with 8
		/// per group on page 1, index 11 updates instance 3 and index 3 is ignored. The item name
		/// is then refreshed in case the selected slot changed.
		/// </summary>
		private void OnInventoryDataChange(object[] data)
		{
			if (_currentPlayer != null)
			{
				if (data.Length == 0 || (int)data[0]==-1)
				{
					refreshInventoryDat();
				}
				else
				{
					UInt32 idx = (UInt32) (int) data[0];
					ItemBase[] _playerItemSlots = _currentPlayer.GetInventory().GetAllItemSlots();
					var itemBase = _playerItemSlots[idx];
					if (idx >= _currentPage*m_inventorySlotGroup.slot_per_group
					    && idx < (1 + _currentPage)*m_inventorySlotGroup.slot_per_group)
					{
						var calculatedIdx = idx % m_inventorySlotGroup.slot_per_group;
						UIInventorySlot targetInst = this.m_slotInsts[(int)calculatedIdx];
						targetInst.setData(itemBase);
					}
				}

				this.refreshSelectedSlotName();
			}
		}

		/// <summary>
		/// Cycles through pages 0..group_count-1 and wraps, so with 3 groups the order is 0, 1, 2,
		/// 0. The slot position within the page is kept, so the selection moves to the same column
		/// of the new page and the inventory is told about it.
		/// </summary>
		private void OnNextGroupBtnClick()
		{
			if (_isUIInited)
			{
				AudioManager.instance.PlayOneShot(inventoryGroupChangeSFXresID);
			}

			if (this._currentPage < m_inventorySlotGroup.group_count - 1)
			{
				this._currentPage++;
			}
			else
			{
				this._currentPage = 0;
			}

			this.refreshIdxDisplay();
			this.refreshInventoryDat();
			this.dispatchSelectEvent();
		}

		private void OnNextItemBtnClick()
		{
			UIInventorySlot tempInst = m_slotInsts[(int) _currentPageSelectedSlotIdx];
			tempInst.transform.DOLocalMoveY(_originalSlotPos.y, 0.15f); 
			
			
			{
				if (this._currentPageSelectedSlotIdx < m_inventorySlotGroup.slot_per_group - 1)
				{
					this._currentPageSelectedSlotIdx++;
				}
				else
				{
					this._currentPageSelectedSlotIdx = 0;
				}

			}
			
			
			this.refreshSelectedFrameDisplay();
			this.dispatchSelectEvent();
		}

		/// <summary>
		/// Shows page + 1 over a fixed 3, then gives each instance its absolute index: on page 2
		/// with 5 per group, the instances show 10 to 14.
		/// </summary>
		private void refreshIdxDisplay()
		{
			m_View.groupIdxLabel.text = (_currentPage + 1).ToString() + "/3";
			for (UInt32 i = 0; i < this.m_slotInsts.Count; i++)
			{
				UIInventorySlot inst = this.m_slotInsts[(int) i];
				
			}

			for (UInt32 i = 0; i < this.m_slotInsts.Count; i++)
			{
				m_slotInsts[(int)i].setIndex(_currentPage*m_inventorySlotGroup.slot_per_group + i);
			}
		}

		/// <summary>
		/// Moves the shadow under the selected slot and pops its scale. The previous slot is
		/// unhighlighted first. currentSelectSlotInst must be updated before
		/// refreshSelectedSlotName, which positions the name label from it.
		/// </summary>
		private void refreshSelectedFrameDisplay()
		{
			Sequence seq = DOTween.Sequence();
			seq.Append(m_View.inventorySelectedShadow.transform.DOLocalMoveX(m_slotInsts[(int)_currentPageSelectedSlotIdx].transform.localPosition.x, 0.01f));
			seq.Join(m_View.inventorySelectedShadow.DoTweenScale(0.1f, 1.0f, 0.25f,Ease.OutCubic));
			m_View.inventorySelectedShadow.enabled = true;

			if (currentSelectSlotInst != null)
			{
				currentSelectSlotInst.setBgSelected(false);
			}
			
			currentSelectSlotInst = m_slotInsts[(int)_currentPageSelectedSlotIdx];
			currentSelectSlotInst.setBgSelected(true);
			
			this.refreshSelectedSlotName();
		}

		/// <summary>
		/// Reads the item at the flat index and kills any tween on the label before rewriting it.
		/// An empty slot clears the text. Farming and animal entities get " Lv." and the first
		/// entry of their LevelList, fish show the plain name, and all other items show the name
		/// only.
		/// </summary>
		private void refreshSelectedSlotName()
		{
			if (_currentPlayer != null)
			{
				ItemBase[] _playerItemSlots = _currentPlayer.GetInventory().GetAllItemSlots();
				UInt32 calIdx = _currentPage*m_inventorySlotGroup.slot_per_group + _currentPageSelectedSlotIdx;
				
				DOTween.Kill(m_View.itemNameLabel);
				var item = _playerItemSlots[calIdx];
				if (item == null)
				{
					if (m_View.itemNameLabel != null)
					{
					
						m_View.itemNameLabel.text = String.Empty;
					}
				}
				else
				{
					
					if (item is ItemEntity)
					{
						switch (item.GetItemType())
						{
							case EItemType.EItem_Farming:
							case EItemType.EItem_Animal:
							case EItemType.EItem_Fish:
								if (item.GetItemType() == EItemType.EItem_Fish)
								{
									m_View.itemNameLabel.text =item.GetLocalizedName() ;
								}
								else
								{
									m_View.itemNameLabel.text =item.GetLocalizedName() +
									                           "  Lv." +
									                           (item as ItemEntity).LevelList[0];
								}
								break;
							default:
								m_View.itemNameLabel.text = item.GetLocalizedName();
								break;
						}
					}
					else
					{
						m_View.itemNameLabel.text = item.GetLocalizedName();
					}
					// Subtracting (0, -56, -20) adds 56 to y and 20 to z, so the label sits 56
					// units above the selected slot: a slot at y -300 puts the label at -244.
					m_View.itemNameLabel.transform.localPosition = (currentSelectSlotInst.transform.localPosition ) - new Vector3(0, - 56,-20);
					BSLog.GeneralLog(item.GetDebugInfo());
				}
			}
		}

		/// <summary>
		/// Public so the EventDelegate bound by name can reach it. idx is a slot within the current
		/// page. The old slot is sent back to its original Y before the index changes, so the tween
		/// acts on the slot being left.
		/// </summary>
		public void OnSlotButtonClick(UInt32 idx)
		{
			if (itemSlotBtnEnabled)
			{
				if (_isUIInited)
				{
					AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID);
				}
				
				UIInventorySlot tempInst = m_slotInsts[(int) _currentPageSelectedSlotIdx];
				tempInst.transform.DOLocalMoveY(_originalSlotPos.y, 0.15f); 
			
				_currentPageSelectedSlotIdx = idx;
	
			
				this.refreshSelectedFrameDisplay();
				this.dispatchSelectEvent();
			}
		}

		/// <summary>
		/// Fills the instances from the player's inventory for the current page, stopping early at
		/// Inventory.MAX_SLOTS_LV0. With 8 per group and a limit of 20, page 2 covers 16 to 19, and
		/// instances 4 to 7 are left as they were.
		/// </summary>
		private void refreshInventoryDat()
		{
			if (_currentPlayer == null)
			{
				return;
			}

			ItemBase[] _playerItemSlots = _currentPlayer.GetInventory().GetAllItemSlots();

			for (UInt32 i = _currentPage * m_inventorySlotGroup.slot_per_group;
				i < Inventory.MAX_SLOTS_LV0
				&& i < (1 + _currentPage) * m_inventorySlotGroup.slot_per_group;
				i++)
			{
				var item = _playerItemSlots[i];
				var inst = m_slotInsts[(int) (i % m_inventorySlotGroup.slot_per_group)];
				inst.clean();
				inst.setData(item);
			}

			refreshSelectedSlotName();
		}

		/// <summary>
		/// Sends the flat index to the inventory: page 1, slot 2 with 8 per group selects 10.
		/// </summary>
		private void dispatchSelectEvent()
		{
			//set selected Item
			if (this._currentPlayer != null)
			{
				Inventory _inventory = this._currentPlayer.GetInventory();
				UInt32 tempIdx = _currentPage * m_inventorySlotGroup.slot_per_group + _currentPageSelectedSlotIdx;
				_inventory.Select((int) tempIdx);
			}
		}

		/// <summary>
		/// data[0] is a boxed UInt32 flat index that was selected elsewhere. It is split into page
		/// and slot: 13 with 5 per group gives page 2, slot 3. The old slot is reset before its
		/// index is overwritten. dispatchSelectEvent is not called, because the inventory already
		/// holds this selection.
		/// </summary>
		private void OnSelectedItemChange(object[] data)
		{
			this._currentPage = (UInt32) data[0] / m_inventorySlotGroup.slot_per_group;
			
			UIInventorySlot tempInst = m_slotInsts[(int) _currentPageSelectedSlotIdx];
			tempInst.transform.DOLocalMoveY(_originalSlotPos.y, 0.15f); 
			
			this._currentPageSelectedSlotIdx = (UInt32) data[0] % m_inventorySlotGroup.slot_per_group;

			this.refreshIdxDisplay();
			this.refreshInventoryDat();
			this.refreshSelectedFrameDisplay();
		}

		/// <summary>
		/// Both buttons share one start time. Pressing at game time 12.0 and releasing at 13.5
		/// fires with a charge time of 1.5. The time is recorded even when there is no player.
		/// </summary>
		private void OnBtnAPress()
		{
			m_ChargeStartTime = GameFacade.CurrentGameSimulationTimer().GameTime;
			if (_currentPlayer != null)
			{
				_currentPlayer.StartCharging(Player.EFireType.DropPick);
			}
		}

		/// <summary>
		/// Fires the DropPick action that the matching press began charging.
		/// </summary>
		private void OnBtnARelease()
		{
			if (_currentPlayer != null)
			{
				float chargeTime = GameFacade.CurrentGameSimulationTimer().GameTime - m_ChargeStartTime;
				_currentPlayer.TryStartFire(Player.EFireType.DropPick, chargeTime);
			}
		}

		private void OnBtnBPress()
		{
			m_ChargeStartTime = GameFacade.CurrentGameSimulationTimer().GameTime;
			if (_currentPlayer != null)
			{
				_currentPlayer.StartCharging(Player.EFireType.Use);
			}
		}

		/// <summary>
		/// Same as the A button, but for the Use action.
		/// </summary>
		private void OnBtnBRelease()
		{
			if (_currentPlayer != null)
			{
				float chargeTime = GameFacade.CurrentGameSimulationTimer().GameTime - m_ChargeStartTime;
				_currentPlayer.TryStartFire(Player.EFireType.Use, chargeTime);
			}
		}

		/// <summary>
		/// Flipped by every ToggleTiltShift event whatever its payload; the mask fades in on odd
		/// toggles and out on even ones.
		/// </summary>
		protected Boolean isTileShift = false;

		private void OnToggleTiltShift(object[] data)
		{
			isTileShift = !isTileShift;
			if (isTileShift)
			{
				m_View.tiltshiftMask.DoTweenAlpha(0, 1, 0.5f,Ease.OutCubic);
			}
			else
			{
				m_View.tiltshiftMask.DoTweenAlpha(1, 0, 0.5f,Ease.OutCubic);
			}
		}

		/// <summary>
		/// data[0] is the new gold total and data[1] its owner; changes for any other player are
		/// ignored. Counting takes 0.5 s when the difference is under 20 and 1 s otherwise: going
		/// from 100 to 110 takes 0.5 s, and from 100 to 500 takes 1 s.
		/// </summary>
		private void OnPlayerGoldChange(object[] data)
		{
			Player thePlayer = (Player)data[1];

			if (thePlayer == _currentPlayer)
			{
				this._targetGold = (int) data[0];

				float time = 1;
				if (Mathf.Abs(_targetGold - _currentGold) < 20)
				{
					time = 0.5f;
				}
					
				// The tween starts from the value currently shown, so a change during a running
				// count continues from mid-count; the running count stops there.
				_goldTween.Kill();
				_goldTween = DOTween.To(() => { return _currentGold; }, x => _currentGold = x, _targetGold, time);
				_goldTween.OnUpdate(() => UpdateTween(_currentGold));
			}
		}

		private Tweener _goldTween;

		/// <summary>
		/// The tween setter has already stored the value; this repeats it and writes the label on
		/// every tween update.
		/// </summary>
		private void UpdateTween(int num)
		{
			_currentGold = num;
			m_View.moneyLabel.text = _currentGold.ToString();
		}

		private Tweener _chargeTween;
		/// <summary>
		/// Holds the running fade of the charge bar, so a start or end event can kill it before
		/// scheduling the opposite fade.
		/// </summary>
		private Sequence _chargeTweenSequence = DOTween.Sequence();
		/// <summary>
		/// Hides the MAX text, which re-arms it for ChargeUpdate, then activates the bar at alpha 0
		/// and fades it in over 0.3 s.
		/// </summary>
		private void OnChargeStart(object[] data)
		{
			_chargeTweenSequence.Kill();
			_chargeTweenSequence = DOTween.Sequence();
			m_View.maxTxt.enabled = false;
			m_View.chargeGroup.gameObject.SetActive(true);
			m_View.chargeGroup.alpha = 0f;
			_chargeTweenSequence.Append(DOTween.To(() => m_View.chargeGroup.alpha, x => m_View.chargeGroup.alpha = x, 1.0f, 0.3f));
			
			

		}
		
		/// <summary>
		/// Fades the bar out and deactivates it on completion. Because OnChargeStart kills this
		/// sequence, a charge that starts mid-fade keeps the OnComplete from hiding the new bar.
		/// </summary>
		private void OnChargeEnd(object[] data)
		{
			_chargeTweenSequence.Kill();
			_chargeTweenSequence = DOTween.Sequence();
			_chargeTweenSequence.Append(DOTween.To(() => m_View.chargeGroup.alpha, x => m_View.chargeGroup.alpha = x, 0f, 0.3f).OnComplete(OnChargeBarAlphaZero));
			_chargeTween.Kill();
		}

		
		private void OnChargeBarAlphaZero()
		{
			m_View.chargeGroup.gameObject.SetActive(false);
			
		}

		/// <summary>
		/// Progress is a whole percentage: 75 sets the bar to 0.75, and 0 leaves the bar as it was.
		/// The MAX text fades in once on reaching 100, with maxTxt.enabled serving as the
		/// already-shown flag.
		/// </summary>
		private void ChargeUpdate()
		{
			if (_currentPlayer != null)
			{
				int progress = _currentPlayer.GetChargeProgress();
				if (progress > 0)
				{
					m_View.chargeBar.value = progress / 100f;
					
					if (progress >= 100 && !m_View.maxTxt.enabled)
					{
						m_View.maxTxt.enabled = true;
						m_View.maxTxt.alpha = 0;
						DOTween.To(() => m_View.maxTxt.alpha, x => m_View.maxTxt.alpha = x, 1.0f, 0.3f);
					
					}
				}
			}
			

			// A tip whose provider no longer reports itself valid for its type is faded out and
			// forgotten.
			if( _currentTip!=null )
			{
				bool _isTipValid = true;
				_isTipValid = _currentTip.TipIsValid(this._currentTipType);
				if (!_isTipValid)
				{
					destoryTip();
					this._currentTip = null;
				}

			}

		}

		//Event
		private void OnFlying2DGoldHandle(object[] data)
		{
			// Maps the screen position into a 1280x720 reference space: x 960 on a 1920-wide
			// screen becomes 640.
			this.flying2DGoldTargetPos = (Vector3) data[0];
			this.flying2DGoldTargetPos.x *= 1280f / Screen.width;
			this.flying2DGoldTargetPos.y *= 720f / Screen.height;

			// Consumed by the next ADD_GOLD event. Without this event first, a gold gain shows no
			// coins.
			this.flying2DGoldIsReady = true;
		}

		private bool flying2DGoldIsReady = false;
		private Vector3 flying2DGoldTargetPos;

		/// <summary>
		/// Shared by all coins in flight; the last ADD_GOLD sets the "+N" shown when each coin
		/// lands.
		/// </summary>
		private int goldChangeAmount;
		/// <summary>
		/// Spawns min(amount, 10) coins, and a zero or negative amount spawns none. Each coin
		/// scatters up to 25 units over 0.25 to 0.35 s, and a joined move then sends it to the
		/// money group, starting after a delay of 0.45 to 0.75 s and lasting 0.3 to 0.6 s.
		/// </summary>
		private void OnAddGoldHandle(object[] data)
		{
			if (flying2DGoldIsReady)
			{
				flying2DGoldIsReady = false;
				goldChangeAmount = (int) data[0];

				for (UInt32 i = 0; i < maxFlyCoinAmount && i < goldChangeAmount; i++)
				{
					GameObject tempCoin = NGUITools.AddChild(m_View.container, fly2DCoinPrefabRes);
					tempCoin.transform.localPosition = flying2DGoldTargetPos;
				
					Sequence seq = DOTween.Sequence();
					seq.Append(tempCoin.transform.DOLocalMove(
						tempCoin.transform.localPosition + 
						new Vector3(UnityEngine.Random.Range(-25f, 25f), UnityEngine.Random.Range(-25f, 25f)),
						UnityEngine.Random.Range(0.25f, 0.35f)));
					seq.Join(
						tempCoin.transform.DOLocalMove(m_View.moneyGroup.transform.localPosition,
							UnityEngine.Random.Range(0.3f, 0.6f)).SetDelay(0.45f + UnityEngine.Random.Range(0, 0.3f))
							.OnComplete(() => onFlyCoinComplete(tempCoin)));
				}
			}
		}

		/// <summary>
		/// Each landing coin deactivates itself, destroys its children and restarts the "+N" label,
		/// which holds for 2 s and then fades over 0.3 s.
		/// </summary>
		private void onFlyCoinComplete(GameObject targetCoin)
		{
			targetCoin.SetActive(false);
			NGUITools.DestroyChildren(targetCoin.transform);
			
			m_View.changeMoneyLabel.text = "+"+goldChangeAmount.ToString();
			m_View.changeMoneyLabel.SetVisible(true);
			m_View.changeMoneyLabel.alpha = 1f;
			m_View.changeMoneyLabel.DoTweenAlpha(1f,0f,0.3f,Ease.OutCubic).SetDelay(2f);
		}

		/// <summary>
		/// data[0] is the level, read with Convert.ToInt16 so any boxed integer type works, and
		/// data[1] is the skill. Only the default branch, which covers the character skill, updates
		/// the level label. The banner jumps up, drops with an elastic ease over 2 s, holds 0.75 s,
		/// rises over 0.75 s and then hides. _currentPlayer must be set before this event arrives.
		/// </summary>
		private void OnPlayerLevelUpHandle(object[] data)
		{
			m_View.levelUpInfoTitleLabel.SetVisible(true);
			int level = Convert.ToInt16(data[0]);
			if (_levelupSequence != null)
			{
				_levelupSequence.Kill();
				
			}

			_levelupSequence = DOTween.Sequence();
			m_View.levelupInfoGroup.SetVisible(true);

			var _gameMsg = "UITXT_LV_UP_CHAR";
			switch ((EPlayerSkillType)data[1])
			{
				case EPlayerSkillType.Fruit:
					_gameMsg = "UITXT_LV_UP_FRUIT";
					break;
				case EPlayerSkillType.Veggies:
					_gameMsg = "UITXT_LV_UP_VEGGIES";
					break;
				case EPlayerSkillType.Tree:
					_gameMsg = "UITXT_LV_UP_TREE";
					break;
				case EPlayerSkillType.Flower:
					_gameMsg = "UITXT_LV_UP_FLOWER";
					break;
				default:
					m_View.lvLabel.text = level.ToString();
					break;
			}

			m_View.levelUpInfoTitleLabel.text = TSingleton<LocManager>.instance.DoLoc(_gameMsg) + TSingleton<LocManager>.instance.DoLoc("UITXT_LV_UP_SUFFIX") ;
			m_View.levelLabel.text = ("LEVEL " + level.ToString());
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelStartPos, 0.01f));
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelEndPos, 2.0f).SetEase(Ease.OutElastic, 1f));
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelStartPos, 0.75f)
				.SetDelay(0.75f).SetEase(Ease.InBack).OnComplete(onPlayerLevelUpSeqComplete));

			m_View.expBarSlider.value = _currentPlayer.SkillSet.GetLevelExpProgress((int)EPlayerSkillType.Character, _lastLV);

			AudioManager.instance.PlayOneShot(levelUpSFXresID);
		}

		/// <summary>
		/// A player running a stall cannot use the back-home button, so it is hidden while
		/// IsStallOwner is true.
		/// </summary>
		private void OnPlayerShopOwnerStateChanged(object[] data)
		{
			if (_currentPlayer != null)
			{
				if (_currentPlayer.IsStallOwner)
				{
					m_View.BtnBackToHome.SetVisible(false);
				}
				else
				{
					m_View.BtnBackToHome.SetVisible(true);
				}
			}
		}
		/// <summary>
		/// A host id of 0 leaves the HUD as it is. In a cave the back button hides and the scene
		/// info parts show. On the local player's own farm nothing more changes. On another host's
		/// farm, ids below 1000000 get only the shifted scene group and the back button; other
		/// hosts also get a welcome banner that reuses the level-up panel with a 2.5 s hold, plus a
		/// label with the host's name and popularity.
		/// </summary>
		private void checkIsMyFarm()
		{
			UInt64 _hostId = GameFacade.GetHostId();
			if (_hostId != 0)
			{
				if( FarmManager.instance.IsInCave() )
				{
					
					m_View.BtnBackToHome.SetVisible(false);

					m_View.currentSceneInfoTitleLabel.SetVisible(true);
					m_View.currentSceneInfoDescLabel.SetVisible(true);
					m_View.currentSceneInfoBg.gameObject.SetActive(true);
				}
				else
				{
					if( _currentPlayer!=null && _currentPlayer.IsStallOwner)
					{
						m_View.BtnBackToHome.SetVisible(false);

					}
					
					UInt64 _currentPlayerID = GameFacade.GetLocalPlayerUserID();
					var baseInfoPos = m_View.sceneInfoGroup.transform.localPosition;
					if (_currentPlayerID == _hostId)
					{

					}
					else
					{
	
					
						if (_hostId < 1000000)
						{
							m_View.currentSceneInfoGroup.gameObject.SetActive(true);
							m_View.BtnBackToHome.SetVisible(true);

							m_View.currentSceneInfoTitleLabel.SetVisible(false);
							m_View.currentSceneInfoDescLabel.SetVisible(false);
							m_View.currentSceneInfoBg.gameObject.SetActive(false);
							m_View.sceneInfoGroup.transform.localPosition = new Vector3(180,0,0);
						}
						else
						{
							string _hostName = GameFacade.GetHostName();
							m_View.levelUpInfoTitleLabel.SetVisible(true);
							m_View.levelUpInfoTitleLabel.text =
								TSingleton<LocManager>.instance.DoLoc("UITXT_FARM_WARN_NOT_OWNER");
							if (_levelupSequence != null)
							{
								_levelupSequence.Kill();

							}

							_levelupSequence = DOTween.Sequence();
							m_View.levelupInfoGroup.SetVisible(true);

							m_View.levelLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_FARM_WELCOME", _hostName);
							_levelupSequence.Append(
								m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelStartPos, 0.01f));
							_levelupSequence.Append(m_View.levelupInfoGroup.transform
								.DOLocalMoveY(_levelupPanelEndPos, 2.0f).SetEase(Ease.OutElastic, 1f));
							_levelupSequence.Append(m_View.levelupInfoGroup.transform
								.DOLocalMoveY(_levelupPanelStartPos, 0.75f)
								.SetDelay(2.5f).SetEase(Ease.InBack).OnComplete(onPlayerLevelUpSeqComplete));
							
							m_View.currentSceneInfoGroup.gameObject.SetActive(true);
							m_View.BtnBackToHome.SetVisible(true);
							m_View.sceneInfoGroup.transform.localPosition= new Vector3(180,0,0);
							m_View.currentSceneInfoTitleLabel.SetVisible(true);
							m_View.currentSceneInfoDescLabel.SetVisible(true);
							m_View.currentSceneInfoBg.gameObject.SetActive(true);
							
							m_View.currentSceneInfoTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_FARM_CURRENT");
							m_View.currentSceneInfoDescLabel.text = _hostName + "   "+TSingleton<LocManager>.instance.DoLoc("UITXT_FARM_POPULAR")+":" +
							                                        GameFacade.GetHostPopularity().ToString();
							// The background is 20 units wider than the description text, so it
							// follows the length of the host name.
							m_View.currentSceneInfoBg.width = m_View.currentSceneInfoDescLabel.width + 20;
						}
					}
				}
			}
		}

		/// <summary>
		/// data[0] is a boxed UInt32 level. The banner title shows the best level from
		/// ExploreManager, the body shows the new level, and the scene info group is reused to show
		/// the current level.
		/// </summary>
		private void OnShowExploreLevelHandle(object[] data)
		{
			UInt32 exploreLevel = (UInt32) data[0];
			m_View.levelUpInfoTitleLabel.SetVisible(true);
			m_View.levelUpInfoTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CAVE_MARK_BEST", TSingleton<ExploreManager>.instance.LastExploreLevel.ToString());
			if (_levelupSequence != null)
			{
				_levelupSequence.Kill();
				
			}

			_levelupSequence = DOTween.Sequence();
			m_View.levelupInfoGroup.SetVisible(true);
				
			m_View.levelLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CAVE_NO_LEVEL",exploreLevel);
			
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelStartPos, 0.01f));
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelEndPos, 2.0f).SetEase(Ease.OutElastic, 1f));
			_levelupSequence.Append(m_View.levelupInfoGroup.transform.DOLocalMoveY(_levelupPanelStartPos, 0.75f)
				.SetDelay(2.5f).SetEase(Ease.InBack).OnComplete(onPlayerLevelUpSeqComplete));
			
			
			
	
			m_View.currentSceneInfoGroup.gameObject.SetActive(true);
			m_View.currentSceneInfoTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CAVE_CURRNET_LEVEL");
			m_View.currentSceneInfoDescLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CAVE_NO_LEVEL",exploreLevel);

		}

		/// <summary>
		/// data[0] is the message. Both fades are joined at time 0: the fade-in takes 0.3 s, and
		/// the fade-out starts at 3.5 s and ends at 3.8 s. A new message kills the old sequence and
		/// fades from the alpha it left behind.
		/// </summary>
		private void OnSystemInfoHandle(object[] data)
		{
			String _text = (String) data[0];
			
			if (_systemInfoSequence != null)
			{
				_systemInfoSequence.Kill();
				
			}
			m_View.systemInfoLabel.text = _text;
			// The background is 135 units wider than the text.
			m_View.systemInfoBg.width = m_View.systemInfoLabel.width + 135;
			
			_systemInfoSequence = DOTween.Sequence();
			_systemInfoSequence.Join(DOTween.To(() => m_View.systemInfoGroup.alpha, x => m_View.systemInfoGroup.alpha = x, 1f, 0.3f)); 
			_systemInfoSequence.Join(DOTween.To(() => m_View.systemInfoGroup.alpha, x => m_View.systemInfoGroup.alpha = x, 0f, 0.3f).SetDelay(3.5f)); 
		}

		/// <summary>
		/// Hides the flee gauge and stops its update tween. data[0] is success; on success, data[1]
		/// is the ItemData and data[2] a boxed uint level. A length of 23.456 is shown as "23.46".
		/// The scale sequence runs in every case: it shrinks to 0.01 at once, grows over 0.3 s,
		/// holds 2.5 s, shrinks again and then hides.
		/// </summary>
		private void OnPlayerFishingEndHandle(object[] data)
		{
			m_View.fishingFleeGroup.SetVisible(false);
			DOTween.Kill(fishingFleeTween);			
			bool _isSuccess = (bool)data[0];
			if (!_isSuccess)
			{
				m_View.fishingResultGroup.SetVisible(true);
				m_View.fishingResultTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_FISHING_FAIL");
				m_View.fishIcon.SetVisible(false);
				m_View.fishNameLabel.SetVisible(false);
				m_View.fishSizeLabel.SetVisible(false);
			}
			else
			{
				
				ItemData item = (ItemData)data[1];
				if (item != null)//確保抓魚動畫如果遇到特殊狀況（魚跑掉等等）也不會秀出了獎品
				{
					m_View.fishingResultGroup.SetVisible(true);
					uint fishLevel = (uint)data[2];
					float fishLength = FishingManager.instance.GetFishLength(item.ID, (byte)fishLevel);
					m_View.fishingResultTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_FISHING_SUCCESS");
					m_View.fishIcon.SetVisible(true);
					m_View.fishNameLabel.SetVisible(true);
					m_View.fishSizeLabel.SetVisible(true);
					m_View.fishNameLabel.text = item.GetLocalizedName();
					m_View.fishSizeLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_FISHING_FISH_LENGTH", fishLength.ToString("f2"));
					m_View.fishIcon.spriteName = item.Icon;
				}
			}
			
			
			
			if (_fishingResultSequence != null)
			{
				_fishingResultSequence.Kill();
				
			}
			
			_fishingResultSequence = DOTween.Sequence();
			_fishingResultSequence.Append(m_View.fishingResultGroup.transform.DOScale(0.01f, 0f)); 
			_fishingResultSequence.Append(m_View.fishingResultGroup.transform.DOScale(1.0f, 0.3f)); 
			_fishingResultSequence.Append(m_View.fishingResultGroup.transform.DOScale(0.01f, 0.3f)
				.SetDelay(2.5f).OnComplete(onFishingResultSeqComplete));
		}

		private void onPlayerLevelUpSeqComplete()
		{
			
			m_View.levelupInfoGroup.SetVisible(false);
		
		}
	
		
		private void onFishingResultSeqComplete()
		{
			m_View.fishingResultGroup.SetVisible(false);
		}

		/// <summary>
		/// The provider of the tip on screen, compared by reference in OnTipDestroy and polled for
		/// validity in ChargeUpdate.
		/// </summary>
		private ITipInfoProvider_Common		_currentTip;
		private ETipType					_currentTipType;
		
		


		private Tweener _tipTween;
		/// <summary>
		/// data[0] is the tip type and data[1] its provider; both are stored before any content
		/// check. A crop tip must be a Field, and an empty field returns with nothing shown. Crop
		/// tips are 80 units tall with a time row, and the others are 44. Time left of 0 or less
		/// reads as matured, under 60 s reads as soon, and anything longer is formatted. An unknown
		/// type stores nothing on screen but keeps its type.
		/// </summary>
		private void OnTipActive(object[] data)
		{
			if( data!=null && data.Length>0 )
			{
				bool _isValid = true;
				_currentTipType = (ETipType)data[0];
				switch( _currentTipType )
				{
					case ETipType.CropBasic:
						_currentTip = (ITipInfoProvider_CropBasic)data[1];			
				    	ITipInfoProvider_CropBasic _cropsTip = (ITipInfoProvider_CropBasic)_currentTip;
					    Field _field = _cropsTip as Field;
						if (_field.Content == null)
						{
							return;
						}
					    m_View.tipLabel.text = _cropsTip.TipGetName() + " Lv." + _cropsTip.TipGetLevel().ToString();
						m_View.tipBg.height = 80;
						m_View.remainTimeGroup.SetActive(true);
					    float seconds = _field.Content.GetNextHarvestTime();
				        if (seconds > 0)
				        {
					        if (seconds < 60)
					        {
						        m_View.remainTimeLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CROPS_REMAINTIME_SOON");
					        }
					        else
					        {
						        m_View.remainTimeLabel.text = UIUtils.SecondToString(seconds);
					        }
				        }
				        else
				        {
						        m_View.remainTimeLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CROPS_MATURED");
				        }
					
					break;
					case ETipType.FurnitureBasic:
						_currentTip = (ITipInfoProvider_FurnitureBasic)data[1];
						ITipInfoProvider_FurnitureBasic _furnitureTip = (ITipInfoProvider_FurnitureBasic)_currentTip;
						m_View.tipLabel.text = _furnitureTip.TipGetName() ;
						m_View.tipBg.height = 44;
						m_View.remainTimeGroup.SetActive(false);
						break;
					case ETipType.Pickup:
						_currentTip = (ITipInfoProvider_Pickup)data[1];
						ITipInfoProvider_Pickup _pickupTip = (ITipInfoProvider_Pickup)_currentTip;
						// A count of 1 shows the name alone; 3 shows the name followed by "x3".
						if (_pickupTip.TipGetItemCount() == 1)
						{
							m_View.tipLabel.text = ShopManager.Instance.GetItemBase(_pickupTip.TipGetItemDataID()).GetLocalizedName();
						}
						else
						{
							m_View.tipLabel.text = ShopManager.Instance.GetItemBase(_pickupTip.TipGetItemDataID()).GetLocalizedName() + "x" + _pickupTip.TipGetItemCount().ToString();
						}
						m_View.tipBg.height = 44;
						m_View.remainTimeGroup.SetActive(false);
						break;
					
					default:
						_isValid = false;
						break;
				}

				if (_isValid)
				{
					// The tip fades in only when there is text to show, with a background 28 units
					// wider than the label.
					if (m_View.tipLabel.text != String.Empty)
					{
						m_View.tipBg.width = m_View.tipLabel.width + 28;
						if (_tipTween != null)
						{
							_tipTween.Kill();
						}

						_tipTween.Kill();
						_tipTween = m_View.screenTipContainer.DoTweenAlpha(0, 1, 0.3f, Ease.OutCubic);
					}
				}
			}

		}

		/// <summary>
		/// Fades out from the current alpha, so a tip that is still fading in does not jump.
		/// </summary>
		private void destoryTip()
		{
			if (_tipTween != null)
			{
				_tipTween.Kill();
			}

			_tipTween = m_View.screenTipContainer.DoTweenAlpha(m_View.screenTipContainer.alpha, 0, 0.3f, Ease.OutCubic);
		}

		/// <summary>
		/// Only hides the tip when the destroyed provider is the one on screen. _currentTip stays
		/// set here.
		/// </summary>
		private void OnTipDestroy(object[] data)
		{
			ITipInfoProvider_Common _data = data[0] as ITipInfoProvider_Common;
			if (_currentTip == _data)
			{
				if (_tipTween != null)
				{
					_tipTween.Kill();
				}

				_tipTween = m_View.screenTipContainer.DoTweenAlpha(m_View.screenTipContainer.alpha, 0, 0.3f, Ease.OutCubic);
			}
		}

		

		private Tweener fishingFleeTween;
		private WildFish _targetWildFish;
		/// <summary>
		/// Converts the bait's world position to screen pixels, moves the origin to the screen
		/// centre and scales to 1280x720. A bait at (1440, 270) on a 1920x1080 screen becomes (480,
		/// -270) and then (320, -180). The 5 s virtual tween exists only to call
		/// onFishingFleeUpdate every frame.
		/// </summary>
		private void OnPlayerFishingStruggling(object[] data)
		{
			
			if (_currentPlayer != null)
			{
				Vector3 pos = GameFacade.GetLocalCamera().WorldToScreenPoint(_currentPlayer.BaitPosition);
				pos.x -= Screen.width / 2;
				pos.y -= Screen.height / 2;
				pos.x *= 1280f / Screen.width;
				pos.y *= 720f / Screen.height;
				m_View.fishingFleeGroup.transform.localPosition = pos;
			}

			
			m_View.fishingFleeGroup.SetVisible(true);
			_targetWildFish = (WildFish) data[0];
			fishingFleeTween = DOVirtual.Float(0f, 5f, 5f,onFishingFleeUpdate);

		}

		/// <summary>
		/// The tween value is ignored; the slider follows the fish's current hold strength.
		/// </summary>
		private void onFishingFleeUpdate(float value)
		{
			if (_targetWildFish != null)
			{
				m_View.fleeSlider.value = _targetWildFish.GetHoldStrength();
			}

		}
		
		/// <summary>
		/// When offline, a random match id from 1000 to 9998 is set, since the integer Random.Range
		/// excludes its maximum. It then selects the map by name and reconnects through the login
		/// model with the local user id.
		/// </summary>
		private void OnBtnBackHomeClick()
		{
			if (!GameFacade.HasOnlineServiceFlag)
			{
				GameConfig.GameServerMatchID = (UInt64)UnityEngine.Random.Range(1000, 9999);
			}

			TSingleton<GameMapsManager>.instance.SetSelectedMapByName("Brawler");
			SingletonModule<SolneZa.UIModelManager>.instance.GetModel<UIModelLogin>().LoadAndConnectToGameServer(GameFacade.GetLocalPlayerUserID());
		}
		
		
		
		/// <summary>
		/// Opening the panel swaps it with the date info and refreshes its contents, because
		/// RefreshPlayerTasks does nothing while the panel is closed.
		/// </summary>
		private void OnBtnTaskUnfoldClick()
		{
			m_View.dateInfoGroup.SetActive(false);
			m_View.btnTaskFold.isEnabled = false;
			m_View.taskFullContainer.SetActive(true);
			ani.Play("quickTaskShow");
			IsPlayerTaskDetailActive = true;
		
		
			RefreshPlayerTasks();
		}

		private void OnBtnTaskFoldClick()
		{
			m_View.dateInfoGroup.SetActive(true);
			m_View.btnTaskFold.isEnabled = true;
			ani.Play("quickTaskHide");
			IsPlayerTaskDetailActive = false;
		}

		/// <summary>
		/// Redraws only while the task panel is open.
		/// </summary>
		private void OnPlayerTasksChanged(object[] data)
		{
		
			RefreshPlayerTasks();
        }
		
		
		/// <summary>
		/// Queues a survey unless one of these holds: a simple survey was already shown this
		/// session, the type is already queued, it was accepted before, or it was cancelled before
		/// and an 80% roll skips it. Missing PlayerPrefs keys read as 0, so a type never seen
		/// passes both preference checks.
		/// </summary>
		private void OnTrySurveyPage(object[] data)
		{
			SurveyType _type = (SurveyType)data[0];
			
			if (_type == SurveyType.Simple && DisplayedSimpleSurveyOnce)
			{
				return;
			}
			
			foreach (var pendingSurveyType in PendingSurvey)
			{
				if (pendingSurveyType == _type)
				{
					return;
				}
			}

			var _key = GetSurveyPrefKey(_type);
			if (PlayerPrefs.GetInt(_key) != 0)
			{
				return;
			}

			var _key2 = GetSurveyPrefKeyShownOnce(_type);
			if (PlayerPrefs.GetInt(_key2) != 0 && UnityEngine.Random.Range(0f, 1f) < 0.8f)
			{
				return;
			}

			PendingSurvey.Add(_type);
		}

		/// <summary>
		/// An accepted survey is stored under this key.
		/// </summary>
		private string GetSurveyPrefKey(SurveyType t)
		{
			if (t == SurveyType.Simple)
			{
				return PREFS_Survey_SIMPLE;
			}
			
			return PREFS_Survey_ADVANCED;
		}
		/// <summary>
		/// A cancelled survey is stored under the accept key plus "ShownOnce".
		/// </summary>
		private string GetSurveyPrefKeyShownOnce(SurveyType t)
		{
			if (t == SurveyType.Simple)
			{
				return PREFS_Survey_SIMPLE + "ShownOnce";
			}
			
			return PREFS_Survey_ADVANCED + "ShownOnce";
		}
		
		private const string PREFS_Survey_SIMPLE = "PREFS_Survey_SIMPLE";
		private const string PREFS_Survey_ADVANCED = "PREFS_Survey_ADVANCED";
		
		/// <summary>
		/// Traditional Chinese gets its own link, and every other language shares one. The user id
		/// is appended, so _currentPlayer must be set.
		/// </summary>
		private string GetSurveyURL()
		{
			LocLang _lang = TSingleton<LocManager>.instance.CurrentLanguage;

			String url = String.Empty;
			
			if (CurrentSurveyType == SurveyType.Simple)
			{
			
				if (_lang == LocLang.TraditionalChinese)
				{
					url = URL_SURVEY_TW_SIMPLE;
				}
				else
				{
					url = URL_SURVEY_ID_SIMPLE;
				}
			}	
			else
			{
				if (_lang == LocLang.TraditionalChinese)
				{
					url = URL_SURVEY_TW_ADVANCED;
				}
				else
				{
					url = URL_SURVEY_ID_ADVANCED;
				}
			}
		
			String id = _currentPlayer.UserID.ToString();
			return url + id;
		}

		/// <summary>
		/// FIFO queue of surveys waiting to be offered; UpdatePendingSurvey takes them one at a
		/// time.
		/// </summary>
		private List<SurveyType> PendingSurvey = new List<SurveyType>();
		
		/// <summary>
		/// Shows at most one survey at a time: IsShowingSurveyUI stays true until the accept or
		/// cancel button clears it.
		/// </summary>
		private void UpdatePendingSurvey()
		{
			if (IsShowingSurveyUI)
			{
				return;
			}

			if (PendingSurvey.Count == 0)
			{
				return;
			}
			IsShowingSurveyUI = true;
			CurrentSurveyType = PendingSurvey[0];
			PendingSurvey.RemoveAt(0);
			if (CurrentSurveyType == SurveyType.Simple)
			{
				DisplayedSimpleSurveyOnce = true;
			}
			
			if (CurrentSurveyType == SurveyType.Simple)
			{
				m_View.feedbackTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_SURVEY_TITLE");
				m_View.feedbackDescLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_SURVEY_DESC");
			}
			else if (CurrentSurveyType == SurveyType.Advanced)
			{
				m_View.feedbackTitleLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_SURVEY_TITLE2");
				m_View.feedbackDescLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_SURVEY_DESC2");
			
			}
			
			m_View.feedbackGroup.SetVisible(true);
		}


		private bool DisplayedSimpleSurveyOnce = false;
		private bool IsPlayerTaskDetailActive = false;
		
		private bool IsShowingSurveyUI = false;
		private SurveyType CurrentSurveyType;
		
		
		private	const String URL_SURVEY_TW_SIMPLE = "https://www.surveymonkey.com/r/SURVEY_ID_TW_SIMPLE?uid=";
		private	const String URL_SURVEY_TW_ADVANCED = "https://www.surveymonkey.com/r/SURVEY_ID_TW_ADVANCED?uid=";
		
		private	const String URL_SURVEY_ID_SIMPLE = "https://www.surveymonkey.com/r/SURVEY_ID_ID_SIMPLE?uid=";
		private	const String URL_SURVEY_ID_ADVANCED = "https://www.surveymonkey.com/r/SURVEY_ID_ID_ADVANCED?uid=";
		
		/// <summary>
		/// Records the acceptance before rewarding, so this type is never queued again, then opens
		/// the link in the browser.
		/// </summary>
		private void OnBtnGotoSurveyClick()
		{
			m_View.feedbackGroup.SetVisible(false);
			String _prefsKey = GetSurveyPrefKey(CurrentSurveyType);
			PlayerPrefs.SetInt( _prefsKey,1);
			SurveyReward();
			IsShowingSurveyUI = false;
			string url = GetSurveyURL();
			Application.OpenURL(url);

		}
		
		/// <summary>
		/// A simple survey adds 9999 SP and an advanced one 3000 gold; in an online game the player
		/// is then pushed to the server.
		/// </summary>
		private void SurveyReward()
		{

			if (CurrentSurveyType == SurveyType.Simple)
			{
				_currentPlayer.AddSp(9999);
			}
			else if (CurrentSurveyType == SurveyType.Advanced)
			{
				_currentPlayer.AddGold(3000);
			}

			if (GameFacade.IsOnlineGame())
			{
				SaveLoadManager.instance.PushPlayerInfo2Server(_currentPlayer);
			}

		}
		/// <summary>
		/// Marks the type as shown once, so later offers pass only on the 20% roll.
		/// </summary>
		private void OnBtnCancelSurveyClick()
		{
			m_View.feedbackGroup.SetVisible(false);
			IsShowingSurveyUI = false;
			String _prefsKey = GetSurveyPrefKeyShownOnce(CurrentSurveyType);
			PlayerPrefs.SetInt( _prefsKey,1);
		}
		
		
		
		
		/// <summary>
		/// Tool ids are looked up in the tool table and all other ids in the item table.
		/// </summary>
		private ItemDataBase getItemDataBaseByID(int targetItemID)
		{
			ItemDataBase data= null;
			if (ItemBase.IsToolID(targetItemID))
			{
				data= ItemManager.instance.GetToolData((UInt32)targetItemID);
			}
			else
			{
				data=ItemManager.instance.GetItemData((UInt32)targetItemID);
			}

			return data;
		}


		/// <summary>
		/// The main task shows consumed items first and checked items after them, on one running
		/// index: 2 consumed and 1 checked item fill slots 0 and 1, then slot 2. Item counts
		/// include elites and are filtered by the required level.
		/// </summary>
		private void RefreshPlayerTasks()
		{
			if (!IsPlayerTaskDetailActive)
			{
				return;
			}
			
			Player _player = GameFacade.CurrentLocalPlayer();
			
			if (_player != null)
			{
				// main task
				m_View.mainTask.isDone(_player.IsMainTaskReadyToFinish());
				
				
				PlayerTaskInfo _playerTaskInfo = _player.TaskInfo;
				GameTaskData _gameTask = TSingleton<ConfigDataManager>.instance.GetDataItemById<GameTaskData>(_playerTaskInfo.MainTaskID);

				int _requiredItemCount = _gameTask.ContentConsumeIDArray.Length + _gameTask.ContentCheckIDArray.Length;
				
				m_View.mainTask.setItemCount(_requiredItemCount);
				
				int _v1 = 0;
				for (int j = 0; j < _gameTask.ContentConsumeIDArray.Length; j++)
				{
					
					ushort _itemId = _gameTask.ContentConsumeIDArray[j];
					ItemDataBase data = getItemDataBaseByID(_itemId);
					uint _amount = _player.GetInventory().GetItemCount(_itemId, inludingElites: true, levelInclusive: _gameTask.ContentConsumeLevelArray[j]);
					m_View.mainTask.setItemDat(_v1,data.Icon,_gameTask.ContentConsumeCountArray[j],_amount );
					_v1++;
				}

				for (int j = 0; j < _gameTask.ContentCheckIDArray.Length; j++)
				{
					
					ushort _itemId = _gameTask.ContentCheckIDArray[j];
					ItemDataBase data = getItemDataBaseByID(_itemId);
					uint _amount = _player.GetInventory().GetItemCount(_itemId, inludingElites: true, levelInclusive: _gameTask.ContentCheckLevelArray[j]);
					m_View.mainTask.setItemDat(_v1,data.Icon,_gameTask.ContentCheckCountArray[j],_amount );
					_v1++;
				}
				
				
				// daily task
				UIQuickTaskItem[] _dailyTasks = new UIQuickTaskItem[] {m_View.dailyTask0, m_View.dailyTask1, m_View.dailyTask2, m_View.dailyTask3};

				// There are four fixed daily widgets. Those beyond the player's task count are
				// emptied and disabled, and each enabled one shows up to two items, skipping ids
				// with no data, so its count is 0 to 2.
				for (int i = 0; i < _dailyTasks.Length; i++)
				{
					if (i < _playerTaskInfo.DailyTasks.Count)
					{
						_dailyTasks[i].setEnable(true);
						SingleDailyTask _singleDailytask = _playerTaskInfo.DailyTasks[i];
						int _v = 0;
						ItemDataBase _data = getItemDataBaseByID(_singleDailytask.P1ID);
							
						if (_data != null)
						{
							uint _amount = _player.GetInventory().GetItemCount(_singleDailytask.P1ID, inludingElites: true, levelInclusive: _singleDailytask.P1Level);
							_dailyTasks[i].setItemDat(_v, _data.Icon, _singleDailytask.P1Count, _amount);
							_v++;
						}
						
						_data = getItemDataBaseByID(_singleDailytask.P2ID);
						
						if (_data != null)
						{
							uint _amount = _player.GetInventory().GetItemCount(_singleDailytask.P2ID, inludingElites: true,levelInclusive: _singleDailytask.P2Level);
							_dailyTasks[i].setItemDat(_v,_data.Icon,_singleDailytask.P2Count,_amount);
							_v++;
						} 
						
						_dailyTasks[i].isDone(_player.IsDailyTaskReadyToFinish(i));
						
						_dailyTasks[i].setItemCount(_v);

					}
					else
					{
						_dailyTasks[i].setItemCount(0);
						_dailyTasks[i].isDone(false);
						_dailyTasks[i].setEnable(false);
					}
				}
				
				
			}
		}

		private void trySetRewardItem (int targetItemID, UITaskItemSlot targetSlot, int amount = -1, bool isUnlockItem = false)
		{

			ItemDataBase data= getItemDataBaseByID(targetItemID);
	
			targetSlot.SetVisible(true);
			targetSlot.setIcon(data.Icon);
			targetSlot.setAmount(amount);
			targetSlot.isUnlockItem(isUnlockItem);
		}
	}
}
