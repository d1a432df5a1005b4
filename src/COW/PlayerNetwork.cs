/*
 * Splits one player type between the locally hosted player and its remote copies, branching almost
 * everywhere on IsLocalHosted. On the local player, action overrides run the base Player logic and
 * then report the result to the server through GameFacade.Send on the reliable sequenced channel.
 * On remote copies, server messages arrive through the Sync methods, which play animations, swap
 * the item shown in hand and drive fishing, while synced movement states are queued in the
 * Smoother. Each frame UpdateBehavior copies the current shadow state's targets into the physics
 * data, and UpdateKinematics then snaps, extrapolates or interpolates the remote position. Ring
 * buffers of samples can be plotted by an attached Graph2D for debugging.
 */
using UnityEngine;

namespace COW
{
	internal class PlayerNetwork : Player, IPlayerNetworkSyncModule , IGraph2D
	{
		/// <summary>
		/// Read by UpdateKinematics: while the state is anything but NotSimulate, the remote player
		/// is not moved and both smoother ticks are pinned to the current shadow tick.
		/// SimulatingDone lasts for one kinematics step and then returns to NotSimulate.
		/// </summary>
		public enum LocalSimulateState
		{
			NotSimulate,
			Simulating,
			SimulatingDone
		}

		/// <summary>
		/// Buffers the synced states received for a remote copy; its head and previous shadow
		/// states are what UpdateBehavior and UpdateKinematics read. It is created in OnAwake and
		/// seeded in SyncProperties.
		/// </summary>
		public MovementSmoother Smoother;

		public LocalSimulateState SimulateState
		{
			get
			{ return m_localSimulateState;}
			set
			{ m_localSimulateState = value; }
		}

		protected LocalSimulateState m_localSimulateState = LocalSimulateState.NotSimulate;

		protected uint m_UniqueDamageID = 0;
		public override ushort PingTime { get; set; }

		protected override void OnAwake()
		{
			base.OnAwake();
			Smoother = new MovementSmoother();
            // All five buffers hold 200 samples. DrawLine spaces points Screen.width / Capacity
            // pixels apart with integer division, so a 1000 pixel wide screen gives 5 pixels per
            // sample.
            int avgSize = 200;
			GraphPrevious = new SolneZa.RingBuffer<float>(avgSize, true);
			GraphSimulate = new SolneZa.RingBuffer<float>(avgSize, true);
			GraphCurrent = new SolneZa.RingBuffer<float>(avgSize, true);
			GraphReal = new SolneZa.RingBuffer<float>(avgSize, true);
			GraphLatest = new SolneZa.RingBuffer<float>(avgSize, true);
			// Entering the match through the cut scene calls OnCutSceneEnterGame, which flushes
			// the smoother buffer.
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)SolneZa.EventID.CUT_SCENE_ENTER_MATCH, OnCutSceneEnterGame);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (Graph2D.DRAW)
			{
				var g = GameObject.FindObjectOfType<Graph2D>();
				// Only a remote player is attached, and only when the graph has no source yet, so
				// the first remote player that starts wins.
				if (g != null && g.GetGraph() == null && !IsLocalPlayer())
				{
					g.SetGraph(this);
				}
			}
		}

		/// <summary>
		/// Null until a valid synced state has arrived; UpdateBehavior uses this to skip remote
		/// players that have nothing to follow yet.
		/// </summary>
		protected message.PSyncedPlayerState LastSyncedValidState
		{
			get { return Smoother.LastSyncedValidState; }
		}

		protected ShadowState CurrentShadowState
		{
			get { return Smoother.HeadValid; }
		}

		protected ShadowState PreviousShadowState
		{
			get { return Smoother.PreviousShadowState; }
		}

		public virtual void SyncProperties(object properties, bool bKeepLocalTransform)
		{
			// The cast throws InvalidCastException if a different object is passed, so callers
			// must hand over the join response.
			var msg = (message.S2C_RUDP_PlayerJoin_Res) properties;
			NickName = msg.Player.NickName;

			var inPosition = message.ProtoUtil.UnPackVector3(msg.Player.Position);
			Quaternion inRotation;			
			var teamID = (ETeamID)msg.Player.TeamID;
			// Rotation is not taken from the message: Team2 faces Vector3.back and every other
			// team faces Vector3.forward.
			if (teamID == ETeamID.Team2)
			{
				inRotation = Quaternion.LookRotation(Vector3.back);
			}
			else
			{
				inRotation = Quaternion.LookRotation(Vector3.forward);
			}

			// Only remote copies seed the smoother at the join tick and get their held item from
			// the message; the local player keeps its own inventory.
			if (!IsLocalPlayer())
			{
				Smoother.Init(inPosition, inRotation, this, msg.TickCount);
                Set3PCurrentItem(msg.Player.CurrentItemDataID, msg.Player.CurrentItemCount);
			}

			CachedTransform.position = inPosition;
			CachedTransform.rotation = inRotation;
			// The match grid is looked up from the spawn position; both kinds of player record it
			// as their current grid, but only the local player switches the active grid.
			var mg = TsiU.TSingleton<MatchGridManager>.instance.GetMatchGridByPos(inPosition);
			if (mg != null)
			{
				if (IsLocalHosted)
				{
					TsiU.TSingleton<MatchGridManager>.instance.SwitchToMatchGrid(mg, inPosition, null);
				}
				UpdateCurrentMatchGrid(mg);
			}
		}

		public override void OnInventorySelectedSlotChange()
		{
			// Only the local player reports its own slot changes; the slot index is cast to byte.
			if (IsLocalHosted)
			{
				var req = new message.C2S_RUDP_Inventory_Current_Slot();
				req.Slot = (byte)mInventory.CurrentSelect;
				GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PLAYER_INVENTORY_CURRENT_SLOT, req, (int)message.ChannelType.ReliableSequenced);
			}
		}

		/// <summary>
		/// The entity shown in a remote player's hand. Set3PCurrentItem replaces it, and RemoveItem
		/// clears it when that same entity is removed.
		/// </summary>
		private Winter.ItemBase mItemIn3PHand = null;
		public Winter.ItemBase ItemIn3PHand { get { return mItemIn3PHand; } }

		public void SetItemIn3PHandActive(bool active)
		{
			// Only tools are toggled; any other held item is left as it is.
			if (mItemIn3PHand != null && mItemIn3PHand.GetItemType() == Winter.EItemType.EItem_Tool)
			{
				var tool = mItemIn3PHand as Winter.ToolEntity;
				tool.SetActive(active);
			}
		}

		/// <summary>
		/// Count zero means empty hands: the hold group is cleared and the animator goes to the
		/// no-tool hand pose. A tool id creates a tool entity and uses the tool's configured hand
		/// pose; any other id creates an item entity of that count, holds it in the hold group and
		/// uses the no-tool pose.
		/// </summary>
		public void Set3PCurrentItem(ushort itemID, byte count)
		{
            // destroy the prev one first.
            if (mItemIn3PHand != null && mItemIn3PHand.GetItemType() == Winter.EItemType.EItem_Tool)
            {
                var tool = mItemIn3PHand as Winter.ToolEntity;
                Destroy(tool.ToolGO);
            }

            // Set the new one.
            if (count == 0)
            {
                mHoldGroup.Clear();
                SetAnimHand(Winter.EToolHand.Tool_0H);
            }
            else
            {
                if (Winter.ItemBase.IsToolID(itemID))
                {
                    mHoldGroup.Clear();
                    var toolData = TsiU.TSingleton<SolneZa.ConfigDataManager>.instance.GetDataItemById<Winter.ToolData>(itemID);
                    // When the tool's config data is missing, nothing is created and the hand pose
                    // is left unchanged.
                    if (toolData != null)
                    {
                        Winter.ToolEntity tool = Winter.ItemManager.instance.CreateTool(itemID, this, 0, 0);
                        mItemIn3PHand = tool;
                        tool.SetActive(true);
                        SetAnimHand(toolData.ToolHand);
                    }
                }
                else
                {
                    var itemData = TsiU.TSingleton<SolneZa.ConfigDataManager>.instance.GetDataItemById<Winter.ItemData>(itemID);
                    if (itemData != null)
                    {
                        Winter.ItemEntity item = Winter.ItemManager.instance.CreateItem(itemID, this, (short)count, 1);
                        mItemIn3PHand = item;
                        mHoldGroup.Hold(item);
                    }

                    SetAnimHand(Winter.EToolHand.Tool_0H);
                }
            }
		}

		public override bool RemoveItem(Winter.ItemBase item)
		{
            // Remote copies have no real inventory, so removal only clears the displayed held item
            // when it is the one passed in, and always reports success.
            if (IsLocalHosted)
            {
                return base.RemoveItem(item);
            }
            else
            {
                if (item == mItemIn3PHand)
                {
                    mHoldGroup.Clear();
                    mItemIn3PHand = null;
                }
                return true;
            }
		}

		public virtual void PushPlayerSyncedStateData(object syncedState, uint tickCount)
		{
			// States are dropped for the local player, which moves itself, and for dead players;
			// tickCount is the tick the state belongs to.
			if (IsLocalHosted || IsDead)
			{
				return;
			}
			var state = (message.PSyncedPlayerState) syncedState;
			Smoother.OnSyncedStateReceived(tickCount, state);
		}

		public void SyncStartPickup(message.S2C_RUDP_Fire_Pickup_Res msg)
		{
			// The local player has already started this action itself, so only remote copies
			// replay it.
			if (IsLocalHosted)
			{
				return;
			}
			PlayPickAnimation();
			mActionType = EActionType.Pick;
		}

		public void SyncPickupEnd(message.S2C_RUDP_Pickup_PickEnd_Res msg)
		{
			// Runs for every player. A remaining count of zero kills the pickup, any other count
			// updates it; an unknown pickup id is ignored.
			var pickup = Winter.PickupEntity.GetPickup(msg.PickupID);
            if (pickup != null)
            {
                if (msg.Count == 0)
                {
                    pickup.Die();
                }
                else
                {
                    pickup.Count = msg.Count;
                }
            }   
		}

		public void SyncStartDrop(message.S2C_RUDP_Fire_Drop_Res msg)
		{
			if (IsLocalHosted)
			{
				return;
			}

			PlayDropAnimation(msg.IsFar);
			mActionType = msg.IsFar ? EActionType.DropFar : EActionType.Drop;
		}

		public void SyncStartCollect(message.S2C_RUDP_Fire_Collect_Res msg)
		{
			// Unlike pickup and drop, there is no IsLocalHosted check here, so the local player
			// plays this too.
			PlayCollectAnimation();
			mActionType = EActionType.Collect;
		}

		/// <summary>
		/// Handle to the running use animation so SyncStartUse can stop it before starting the next
		/// one; the coroutine clears it when it finishes.
		/// </summary>
		System.Collections.IEnumerator m3pUseAnimCoroutine = null;
		System.Collections.IEnumerator StartUseAnim(ushort itemDataID) 
		{
			ResetAnimation();
			// The new animation is chosen one frame after ResetAnimation, not in the same frame.
			yield return null;
			// Both 0 and ushort.MaxValue mean no item, which plays the free hand flap.
			if (itemDataID == 0 || itemDataID == ushort.MaxValue)
			{
				mActionType = EActionType.FreeHand;
				PlayFlapAnimation();
			}
			else if (Winter.ItemBase.IsToolID(itemDataID))
			{
				mActionType = EActionType.Use;
				var toolData = TsiU.TSingleton<SolneZa.ConfigDataManager>.instance.GetDataItemById<Winter.ToolData>(itemDataID);
				if (toolData != null)
				{
					float toolSpeed = toolData.Speed;
					// A speed of zero or less from config falls back to normal speed 1.
					if (toolSpeed <= 0)
					{
						toolSpeed = 1f;
					}
					if (!string.IsNullOrEmpty(toolData.Anim))
					{
						// The duration is picked by CurrentToolChargeLevel, which must be a valid
						// index into toolData.Duration.
						StartInventoryAnim(toolData.Anim, toolData.Duration[CurrentToolChargeLevel], toolData.CDDruation, toolData.QueueDuration, toolSpeed);
					}
					if (toolData.ToolType == Winter.EToolType.ETool_WaterCan)
					{
                        // 播放音效
                        SolneZa.AudioManager.instance.Play3DShot(ResourceIDDef.SFX_WATERING, Position);
                        // 播放水滴动画
                        if (mItemIn3PHand != null && mItemIn3PHand.GetDataID() == itemDataID)
                        {
                            var tool = mItemIn3PHand as Winter.ToolEntity;
                            GameObject go = TsiU.TSingleton<SolneZa.ResourceManager>.instance.PoolGetRes(ResourceIDDef.EFFECT_POURWATER, false) as GameObject;

                            Vector3 pos = Position + Forward * GameFacade.GetGameConfig().GroundIndicatorDist;
                            pos.y = 0;
                            go.transform.position = pos;
                            SolneZa.CommonEffect effect = go.GetComponent<SolneZa.CommonEffect>();
                            effect.Play();
                        }
					}
				}
			}
			else
			{
				var itemData = TsiU.TSingleton<SolneZa.ConfigDataManager>.instance.GetDataItemById<Winter.ItemData>(itemDataID);
				// A non-tool item without an animation name plays nothing and leaves mActionType
				// unchanged.
				if (itemData != null && !string.IsNullOrEmpty(itemData.Anim))
				{
					mActionType = EActionType.Use;
					StartInventoryAnim(itemData.Anim, itemData.Duration, 0f, 0f, 1);
				}
			}
			m3pUseAnimCoroutine = null;
		}
		public void SyncStartUse(message.S2C_RUDP_Fire_Use_Res msg)
		{
			// Stopping the previous coroutine keeps two use animations from running at once when
			// use messages arrive close together.
			if (m3pUseAnimCoroutine != null)
			{
				StopCoroutine(m3pUseAnimCoroutine);
			}
			
			m3pUseAnimCoroutine = StartUseAnim(msg.UsedItemDataID);
			StartCoroutine(m3pUseAnimCoroutine);
		}

		public void SyncFishingState(EFishingState state)
		{
			// Goes through the override below, so an unchanged state is ignored and on the local
			// player a changed state also sends a fishing request.
			SetFishingState(state);

			// 客户端播放钓鱼动画
			Animator anime = m_AnimComponent.GetAnimator();
			string stateName = string.Empty;
			// Only Swing, Cast and Fishing map to an animator state; any other state leaves the
			// name empty. The state is played on layer 0.
			switch (FishingState)
			{
				case EFishingState.Swing:
					stateName = "Base Layer.Fishing.Startup";
					break;
				case EFishingState.Cast:
					stateName = "Base Layer.Fishing.Cast";
					break;
				case EFishingState.Fishing:
					stateName = "Base Layer.Fishing.Idle";
					break;
			}
			anime.Play(stateName, 0);
		}

		public void SyncFishing(message.S2C_RUDP_Fire_Fishing_Res msg)
		{
			mActionType = EActionType.Fishing;
			
			// Each server state runs the matching local fishing step. For Fishing the cast
			// position is unpacked before the pole is cast so the cast uses it.
			var fishingState = (EFishingState) msg.FishingState;
			var toolData = TsiU.TSingleton<SolneZa.ConfigDataManager>.instance.GetDataItemById<Winter.ToolData>(msg.UsedItemDataID);

			switch (fishingState)
			{
				case EFishingState.Swing:
					StartFire_Fishing_Swing();
					break;
				case EFishingState.Cast:
					StartFire_Fishing_Cast();
					break;
				case EFishingState.Fishing:
					m_vFishingPos = message.ProtoUtil.UnPackVector3(msg.Position);
					FishingCastFishPole();
					break;
				case EFishingState.Struggling:
					OnWildfishStruggling();
					break;

                case EFishingState.ShowFish:
                    SetFishingState(EFishingState.ShowFish);

                    break;

				case EFishingState.None:
					// Withdraw happens only when the player was in the Fishing state before this
					// message; toolData is passed along as looked up from the used item id.
					if (FishingState == EFishingState.Fishing)
					{
						StartFire_Fishing_Withdraw(toolData);
					}
					break;
			}

			Debug.Log("SyncFishing() end, state: " + FishingState + ", time: " + GameFacade.CurrentGameTimer().GameTime);
		}

		public void SyncFishSuccess(message.S2C_RUDP_Fishing_Success_Res msg)
		{
			OnFishSuccess(msg.FishItemDataID, msg.FishLevel);
		}

		public void SyncFishFailed(message.S2C_RUDP_Fishing_Failed_Res msg)
		{
			OnFishFailed();
		}

        public void SyncPlayerShowDance(message.S2C_RUDP_PlayerShow_Dance msg)
        {
            // Reaches the override below, which sends nothing from a remote copy, so a received
            // dance is not echoed back.
            this.PlayBoredAnim(msg.DanceID);
        }

        public void SyncPlayerShowFace(message.S2C_RUDP_PlayerShow_Face msg)
        {
            this.changeFaceByName(msg.FaceName);
        }

		public virtual void SyncTakeDamage(message.S2C_RUDP_TakeDamage_Res msg)
		{
			
		}

		public virtual void Sync3PCurrentItem(message.S2C_RUDP_3P_Current_Item msg)
		{
			// The local player tracks its own held item, so only remote copies change it here.
			if (!IsLocalHosted)
			{
                Set3PCurrentItem(msg.ItemDataID, msg.Count);
			}
		}

		public virtual void SyncInventoryCurrentSlot(int slot)
		{
			// Only the local player applies a slot chosen by the server, then raises
			// INVENTORY_CHANGE_SELECT with the slot as a uint.
			if (IsLocalHosted)
			{
				mInventory.Select(slot);
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)SolneZa.EventID.INVENTORY_CHANGE_SELECT, (uint)slot);
			}
		}

		public override void UpdateAI(float gameTime, float deltaTime)
		{
			// Remote copies run no AI; their behaviour comes from synced states.
			if (IsLocalHosted)
			{
				base.UpdateAI(gameTime, deltaTime);
			}
		}

		public override void UpdateBehavior(float gameTime, float deltaTime)
		{
			if (IsLocalHosted)
			{
				base.UpdateBehavior(gameTime, deltaTime);
			}
			else
			{
				// Nothing is copied until a valid synced state exists, so the physics data keeps
				// its last values.
				if(LastSyncedValidState == null)
				{
					return;
				}

				m_PhysXData.MovingDirection = CurrentShadowState.TargetMovingDirection;
				// Unity's Normalize sets a near-zero vector to zero, so a standing player keeps a
				// zero direction.
				m_PhysXData.MovingDirection.Normalize();

				m_PhysXData.VSpeed = CurrentShadowState.TargetVSpeed;
				m_PhysXData.HSpeed = CurrentShadowState.TargetHSpeed;
				m_PhysXData.PhysXState = CurrentShadowState.TargetPhysXState;
			}
		}

		public override void UpdateKinematics(float gameTime, float deltaTime)
		{
			// The local player and dead players use the base physics step; the smoothing below
			// runs only for live remote copies.
			if (IsLocalHosted || IsDead)
			{
				base.UpdateKinematics(gameTime, deltaTime);
			}
			else
			{
				// Called before CurrentShadowState and PreviousShadowState are read this frame.
				Smoother.PrepareShadowState();

				// 因为本地表现时会模拟网络延迟和跳动的过程, 把这个过程用php来表现, 表现进度为Smoother.SimTick;
				if (m_localSimulateState != LocalSimulateState.NotSimulate)
				{
					// Pinning both ticks to the current shadow tick means that when simulation
					// ends, interpolation resumes from there rather than from a stale tick.
					Smoother.RealTick = CurrentShadowState.Tick;
					Smoother.SimTick = CurrentShadowState.Tick;
					if (m_localSimulateState == LocalSimulateState.SimulatingDone)
					{
						m_localSimulateState = LocalSimulateState.NotSimulate;
					}
					return;
				}

				if (CurrentShadowState != null)
				{
					// Yaw turns at most the angular speed times deltaTime toward the target; for
					// example 360 at deltaTime 0.02 caps the turn at 7.2 degrees. Pitch and roll
					// are then zeroed so the player stays upright.
					var rotation = Quaternion.RotateTowards(Rotation, CurrentShadowState.TargetRot, m_Attributes.GetFreeMoveAngularSpeed() * deltaTime);
					var euler = rotation.eulerAngles;
					euler.x = 0;
					euler.z = 0;
					Rotation = Quaternion.Euler(euler);
				}

                // A teleport flag or a missing previous state snaps straight to the current shadow
                // state and resets both ticks to it, so interpolation restarts from here. This
                // branch reads CurrentShadowState, so it is taken only when a current state
                // exists.
                if (CurrentShadowState != null && (CurrentShadowState.Teleport || PreviousShadowState == null))
				{
					Smoother.RealTick = CurrentShadowState.Tick;
					Smoother.SimTick = CurrentShadowState.Tick;
					Position = CurrentShadowState.TargetPos;
					m_PhysXData.Velocity = CurrentShadowState.TargetVelocity;
				}
				else if (CurrentShadowState == null || CurrentShadowState.Tick < Smoother.SimTick)
				{
                    Smoother.AddBufferSize(1);

                    m_PhysXData.Velocity = m_PhysXData.MovingDirection * m_PhysXData.HSpeed;
                    Vector3 dis = m_PhysXData.Velocity * deltaTime;
                    if (m_PhysXData.PhysXState == EPhysXState.Walking)
                        dis += new Vector3(0f, -0.1f, 0f);
                    m_CharacterController.Move(dis);
				}
				else
				{
					// Interpolates at t = (SimTick - previous tick) / (current tick - previous
					// tick). With a previous tick of 100, a current tick of 104 and SimTick 102, t
					// is 0.5 and the position is halfway. Vector3.Lerp clamps t to the 0 to 1
					// range.
					Vector3 prevPos = PreviousShadowState.TargetPos;
					float deltaT = Smoother.SimTick - PreviousShadowState.Tick;
					float timeSpan = CurrentShadowState.Tick - PreviousShadowState.Tick;
					float t = deltaT / timeSpan;
					Position = Vector3.Lerp(PreviousShadowState.TargetPos, CurrentShadowState.TargetPos, t);
					m_PhysXData.Velocity = Vector3.Lerp(PreviousShadowState.TargetVelocity, CurrentShadowState.TargetVelocity, t);
				}

				// The animator gets the squared horizontal speed: a velocity of (3, y, 4) sets 25,
				// whatever y is.
				Vector2 velocity = new Vector2(m_PhysXData.Velocity.x, m_PhysXData.Velocity.z);
				m_AnimComponent.SetSpeed(velocity.sqrMagnitude);

				// With no current shadow state the player is treated as not flying.
				m_IsFlying = CurrentShadowState == null ? false : (CurrentShadowState.TargetPhysXState == EPhysXState.Flying);
			}
		}

		public override void StartFire(EFireType actionType = EFireType.None, float chargeDuration = 0)
		{
			if (IsLocalHosted)
			{
				base.StartFire(actionType, chargeDuration);
			}
			else
			{
				// Remote copies only mark that they are firing; what they actually do comes from
				// the Sync messages.
				IsFiring = true;
			}
		}
		// Pickup
		public override bool StartFire_Pickup()
		{
			// Because of the &&, the base pickup logic never runs for remote copies. The server is
			// told only after the base call succeeds locally.
			if (IsLocalHosted && base.StartFire_Pickup())
			{
				var reqPickup = new message.C2S_RUDP_Fire_Pickup_Req();
				reqPickup.PickupID = TargetPickup.GlobalUniqueID;
				var msgID = message.MatchUDPMessageID.RUDP_FIRE_PICKUP;
				GameFacade.Send((uint)msgID, reqPickup, (int)message.ChannelType.ReliableSequenced);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks the message by pickup type. An item shown in an inventory display reports the
		/// holder and slot. Any other item reports the pickup id. An animal sends an OnCollect
		/// interaction and also applies it locally at once. Other pickup types send nothing but
		/// still reach the tutorial checks.
		/// </summary>
		public override void PickupImmediately()
		{
			if (IsLocalHosted)
			{
                if (TargetPickup == null)
                {
                    return;
                }
				if (TargetPickup.PickupType == Winter.EPickupType.EItem)
				{
					if (TargetPickup.IsInventoryItemDisplay)
					{
						var req = new message.C2S_RUDP_InventoryItem_PickEnd_Req();
						req.PlayerID = (byte) this.PlayerID;
						req.OwnerID = TargetPickup.AttachingHolder.GlobalUniqueID;
						req.Slot = (byte) TargetPickup.SlotInInventory;
						var msgID = message.MatchUDPMessageID.RUDP_INVENTORY_ITEM_PICK_END;
						GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);
					}
					else
					{
						var reqPickEnd = new message.C2S_RUDP_Pickup_PickEnd_Req();
						reqPickEnd.PlayerID = (byte)this.PlayerID;
						reqPickEnd.PickupID = TargetPickup.GlobalUniqueID;
						var msgID = message.MatchUDPMessageID.RUDP_PICKUP_PICK_END;
						GameFacade.Send((uint)msgID, reqPickEnd, (int)message.ChannelType.ReliableSequenced);
					}
				}
				else if (TargetPickup.PickupType == Winter.EPickupType.EAnimal)
				{ 
					var msg = new message.C2S_RUDP_Interaction_Item_Req
					{
						UniqueID = TargetPickup.gameObject.GetComponent<Winter.Animal>().GlobalUniqueID,
						OperatorID = (byte)this.PlayerID,
						InteractionType = (byte)Winter.EInteractType.OnCollect,
						ItemDataID = 0,
						ItemCount = 0,
					};
					var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_ITEM;
					GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);
					TargetPickup.OnInteract(Winter.EInteractType.OnCollect, this, null);
				}

				if (Winter.FarmManager.instance.IsNewTutorial(Winter.ETutorialType.Tutorial_PickupItem_))
				{
					Winter.FarmManager.instance.SetTutorialDone(Winter.ETutorialType.Tutorial_PickupItem_);
				}
				if (Winter.FarmManager.instance.IsNewTutorial(Winter.ETutorialType.Tutorial_PickupFurniture_))
				{
					CheckAndShowPickupFurnitureTips();
				}
			}
			else 
			{
				SolneZa.BSLog.GeneralWarning("3p PickupImmediately() should not be reached.");
			}
		}

		// Drop
		public override bool StartFire_Drop()
		{
			if (IsLocalHosted && base.StartFire_Drop())
			{
				var req = new message.C2S_RUDP_Fire_Drop_Req();
				req.IsFar = mActionType == EActionType.DropFar;
				var msgID = message.MatchUDPMessageID.RUDP_FIRE_DROP;
				GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

				return true;
			}
			return false;
		}

		public override void DropImmediately(bool dropFar)
		{
			if (IsLocalHosted)
			{
                // The drop goes to the focus position. If that is off the grid, there is a focused
                // cell and the drop is not a far drop, it snaps to the cell center when within one
                // cell size. With a cell size of 1, a focus 1.2 from the center gives 1.44 > 1 and
                // the drop is cancelled.
                Vector3 dropPos = mFocusPosition;
                MatchGrid.Cell newCell = mFocusedGrid.GetCellByPosition(mFocusPosition);
                if (newCell == null && mFocusedCell != null && mActionType != EActionType.DropFar)
                {
                    var focus = mFocusedGrid.GetCellCenter(mFocusedCell);
                    if ((mFocusPosition - focus).sqrMagnitude > mFocusedGrid.CellSize * mFocusedGrid.CellSize)
                    {
                        return;
                    }
                    dropPos = focus;
                }

                // For ordinary holding, a furniture holder showing its inventory is tried first,
                // then the targeted animal, then a plain drop. The packed flag makes sure only one
                // of these messages is sent.
                if (!mHoldGroup.IsHoldingSpecial())
                {
                    // try drop on inventory holder
                    bool packed = false;
                    if (FocusedCell.boxElement != null && FocusedCell.boxElement.BoxType == EBoxElementType.FurnitureHolder)
                    {
                        var holder = FocusedCell.boxElement as Winter.FurnitureHolder;
                        var inventory = mInventory.GetCurrentSelectItemBase();
                        if (holder.ShouldShowInventory && inventory != null)
                        {
                            int invSlot = holder.GetNearbyInventorySlot(dropPos);
                            var msg = new message.C2S_RUDP_Pickup_DropEnd2_Req
                            {
                                UniqueID = holder.GlobalUniqueID,
                                Position = message.ProtoUtil.PackVector3(dropPos),
                                SlotDropOn = (invSlot >= 0) ? (byte)invSlot : (byte)255,
                            };

                            var msgID = message.MatchUDPMessageID.RUDP_INVENTORY_ITEM_DROP_END;
                            GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);

                            packed = true;
                        }
                    }

                    // try drop on animal?
                    if (!packed && TargetAnimal != null)
                    {
                        var animal = TargetAnimal;
                        var item = mInventory.GetCurrentSelectItem();
                        if (item != null && animal.GetInteractEntity().CanBeInteracted(Winter.EInteractType.OnThrowItem))
                        {
                            uint oldCount = item.GetCount();
                            // The throw is applied locally first. The server is told only if the
                            // item count went down, with the difference as the amount eaten: a
                            // count of 5 falling to 3 sends 2.
                            animal.GetInteractEntity().OnInteract(Winter.EInteractType.OnThrowItem, this, item);
                            if (oldCount > item.GetCount())
                            {
                                animal.StandByForAWhile(0.5f);
                                // sync
                                byte countAte = (byte)(oldCount - item.GetCount());
                                var msg = new message.C2S_RUDP_Interaction_Item_Req
                                {
                                    UniqueID = animal.GlobalUniqueID,
                                    OperatorID = (byte)this.PlayerID,
                                    InteractionType = (byte)Winter.EInteractType.OnThrowItem,
                                    ItemDataID = (ushort)item.GetDataID(),
                                    ItemCount = countAte
                                };
                                var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_ITEM;
                                GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);

                                // sync 3p
                                mInventory.Select(mInventory.CurrentSelect);
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)SolneZa.EventID.ITEM_INVENTORY_SLOT_CHANGE, mInventory.CurrentSelect);
                                Winter.SaveLoadManager.instance.PushPlayerInfo2Server(this);

                                packed = true;
                            }
                        }
                    }

                    if (!packed)
                    {
                        var req = new message.C2S_RUDP_Pickup_DropEnd_Req();
                        req.IsFar = mActionType == EActionType.DropFar;
                        req.Position = message.ProtoUtil.PackVector3(dropPos);
                        var msgID = message.MatchUDPMessageID.RUDP_PICKUP_DROP_END;
                        GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

                        // Tutorial hints: a far drop can show the throw to furniture tip; a near
                        // drop of a non-furniture item can show the throw tip.
                        if (mActionType == EActionType.DropFar)
                        {
                            if (Winter.FarmManager.instance.IsNewTutorial(Winter.ETutorialType.Tutorial_ThrowToFurniture_))
                            {
                                CheckAndShowThrowToFurnitureTips();
                            }
                        }else
                        {
                            var item = mInventory.GetCurrentSelectItem();
                            if (item != null && item.GetItemType() != Winter.EItemType.EItem_Furniture
                                                        && Winter.FarmManager.instance.IsNewTutorial(Winter.ETutorialType.Tutorial_Cave_))
                            {
                                CheckAndShowThrowTips();
                            }
                        }
                    }

                    if (mHoldGroup.IsHoldingFurniture())
                    {
                        GameEventLogger.LogDropFurniture((ushort)mHoldGroup.ItemID);
                    }
                }
                else
                {
                    var he = mHoldGroup.HoldList[0];
                    // ushort.MaxValue stands for no id, and the stop-hold message plus the local
                    // drop happen only for any other id. The first held entity is checked for an
                    // animal and then for a building.
                    ushort id = ushort.MaxValue;
                    var animal = he.GetComponent<Winter.Animal>();
                    if (animal != null)
                    {
                        id = animal.GlobalUniqueID;
                    }
                    else
                    {
                        var building = he.GetComponent<Winter.Building>();
                        id = building.GlobalUniqueID;
                    }
                    if (id != ushort.MaxValue)
                    {
                        var msg = new message.C2S_RUDP_Interaction_Item_Req
                        {
                            UniqueID = id,
                            OperatorID = (byte)this.PlayerID,
                            InteractionType = (byte)Winter.EInteractType.OnStopHold,
                            ItemDataID = 0,
                            ItemCount = 0
                        };
                        var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_ITEM;
                        GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);
                        DropInteractEntity(he);
                    }
                }
			}
			else
			{
				SolneZa.BSLog.GeneralWarning("3p DropImmediately() should not be reached.");
			}
		}

		// Collect
		public override bool StartFire_Collect(BoxElement box = null)
		{
			if (IsLocalHosted && base.StartFire_Collect(box))
			{
				var req = new message.C2S_RUDP_Fire_Collect_Req();
				var msgID = message.MatchUDPMessageID.RUDP_FIRE_COLLECT;
				GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

				return true;
			}
			return false;
		}

		protected override void CollectImmediately()
		{
			if (IsLocalHosted)
			{
				var box = GetFocusingBoxElement();
				var item = mInventory.GetCurrentSelectItemBase();
				// Nothing is sent or collected when no box is in focus or CanCollect refuses;
				// remote copies never collect here.
				if (box != null && box.CanCollect(this, item, true))
				{
					// 通知服务器
					var msg = new message.C2S_RUDP_Interaction_Item_Req
					{
						UniqueID = box.GlobalUniqueID,
						OperatorID = (byte)PlayerID,
						InteractionType = (byte)Winter.EInteractType.OnCollect,
						ItemDataID = 0,
						ItemCount = 0
					};

					var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_ITEM;
					GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);

					// 调用原来的方法
					base.CollectImmediately();

				}
			}
		}

		// Use
		public override bool StartFire_Use()
		{
			if (IsLocalHosted && base.StartFire_Use())
			{
				var req = new message.C2S_RUDP_Fire_Use_Req();
				// The server gets the selected inventory slot as a byte; the item used is resolved
				// from that slot.
				req.InventorySlot = (byte)mInventory.CurrentSelect;
				var msgID = message.MatchUDPMessageID.RUDP_FIRE_USE;
				GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

				return true;
			}
			return false;
		}

		public override void SetFishingState(EFishingState state)
		{
			// Setting the same state again does nothing, so no duplicate fishing request is sent.
			if (FishingState == state)
			{
				return;
			}

			base.SetFishingState(state);

			// The request is sent after the base update, so it carries the new state.
			if (IsLocalHosted)
			{
				SendFishingRequest();
			}
		}

		private void SendFishingRequest()
		{
			var req = new message.C2S_RUDP_Fire_Fishing_Req();
			// The server check is requested only for Swing, the first step; the position is
			// whatever m_vFishingPos holds at that moment.
			req.NeedCheck = FishingState == EFishingState.Swing;
			req.InventorySlot = (byte) mInventory.CurrentSelect;
			req.FishingState = (byte) FishingState;
			req.Position = message.ProtoUtil.PackVector3(m_vFishingPos);
			var msgID = message.MatchUDPMessageID.RUDP_FIRE_FISHING;
			GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

			SolneZa.BSLog.GeneralLog("Sending fishing req: state:{0}", FishingState);
		}

		public override bool StartFire_UseFreeHand()
		{
			if (IsLocalHosted && base.StartFire_UseFreeHand())
			{
				var req = new message.C2S_RUDP_Fire_Use_Req();
				// 255 in the slot field marks a free hand use, the same value DropImmediately uses
				// when no holder slot is near.
				req.InventorySlot = 255;
				var msgID = message.MatchUDPMessageID.RUDP_FIRE_USE;
				GameFacade.Send((uint)msgID, req, (int)message.ChannelType.ReliableSequenced);

				return true;
			}
			return false;
		}

		public override void FreeHandAffect()
		{
			// A focused box with content is tried before the targeted animal, and each sends an
			// interaction and runs the base effect. The animal is only considered when there is a
			// focused cell. If neither applies, the error is logged and the base effect does not
			// run.
			if (IsLocalHosted)
			{
				if (FocusedCell != null)
				{
					var focusedBox = FocusedCell.boxElement;
					if (focusedBox != null && focusedBox.Content != null)
					{
						var msg = new message.C2S_RUDP_Interaction_Player_Req
						{
							UniqueID = focusedBox.GlobalUniqueID,
							InventorySlotID = (byte)GetInventory().CurrentSelect
						};

						var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_PLAYER;
						GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);

						base.FreeHandAffect();
						return;
					}

                    var focusedAnimal = TargetAnimal;
					if (focusedAnimal != null)
					{
						var msg = new message.C2S_RUDP_Interaction_Player_Req
						{
							UniqueID = focusedAnimal.GlobalUniqueID,
							InventorySlotID = (byte)GetInventory().CurrentSelect
						};
						
						var msgID = message.MatchUDPMessageID.RUDP_INTERACTION_PLAYER;
						GameFacade.Send((uint)msgID, msg, (int)message.ChannelType.ReliableSequenced);

						base.FreeHandAffect();
						return;

					}
				}
				SolneZa.BSLog.GeneralError("[FreeHandAffect]focus cell boxelement should not be null!");
			}
		}

		public override void SwapWeapon(int prevOrNext) 
		{
			base.SwapWeapon(prevOrNext);
		}

		public override void AnimAffect()
		{
			// Remote copies play the animation but leave applying its effect to the local player.
			if (IsLocalHosted)
			{
				base.AnimAffect();
			}
		}

		public override void OnRespawn(uint tickCount, Vector3 InPosition)
		{
			if (!IsLocalHosted)
			{
				// For remote copies the buffer is flushed and the current shadow state is
				// overwritten with the respawn tick, position and zero movement. Teleport makes
				// the next UpdateKinematics snap to it and reset both ticks there.
				Smoother.PushToLatest();
				CurrentShadowState.Tick = tickCount;
				CurrentShadowState.TargetPos = InPosition;
				CurrentShadowState.TargetPhysXState = AttackableEntity.EPhysXState.Walking;
				CurrentShadowState.TargetHSpeed = 0;
				CurrentShadowState.TargetVSpeed = 0;
				CurrentShadowState.TargetMovingDirection = Vector3.zero;
				CurrentShadowState.Teleport = true;
			}

			base.OnRespawn(tickCount, InPosition);
		}

		private void OnCutSceneEnterGame(params object[] data)
		{
			// Clear buffer to prevent overwrite player position
			Smoother.PushToLatest();
		}

        #region IGraph2D Relative
		public void Draw(Graph2D settings)
		{
			// Every line is drawn relative to the first sample of GraphPrevious, with heightMax
			// 20.
			float baseLine = GraphPrevious.Get(0);
			DrawLine(GraphPrevious, 20, Color.red, baseLine);
			DrawLine(GraphSimulate, 20, Color.green, baseLine);
			DrawLine(GraphCurrent, 20, Color.red, baseLine);
			DrawLine(GraphReal, 20, Color.yellow, baseLine);
			DrawLine(GraphLatest, 20, Color.magenta, baseLine);
		}

		public void DrawLine(SolneZa.RingBuffer<float> heights, int heightMax, Color c, float baseLine)
		{
			Vector2 prev = new Vector2(0, 0);
			Vector2 cur = new Vector2(0, 0);
			GUI.contentColor = c;

			int pointSize = Screen.width / heights.Capacity;
			int i = 0;
			foreach (var height in heights)
			{
				prev.x = cur.x;
				prev.y = cur.y;

				cur.x = i;
				// Heights are scaled by Screen.height / 10 / heightMax and offset by 50. On a 1000
				// pixel high screen with heightMax 20, a height 2 above the baseline lands at y =
				// 60; GUI y grows downward.
				cur.y = (height - baseLine) * Screen.height / 10.0f / heightMax + 50;

				SolneZa.Drawing.DrawTexture(new Rect(cur, new Vector2(2, 2)), c);
				// A segment is drawn only from the second point on, since the first point has no
				// predecessor.
				if (i > 0)
				{
					SolneZa.Drawing.DrawLine(prev, cur);
				}
				i += pointSize;
			}
		}

		private const int GraphPointSize = 90;
		private SolneZa.RingBuffer<float> GraphPrevious;
		private SolneZa.RingBuffer<float> GraphSimulate;
		private SolneZa.RingBuffer<float> GraphCurrent;
		private SolneZa.RingBuffer<float> GraphReal;
		private SolneZa.RingBuffer<float> GraphLatest;
        #endregion

        public override void changeFaceByName(string faceName)
        {
            // The local player sends the face to the server, and every player then applies it
            // locally. Remote copies reach this through SyncPlayerShowFace and only apply it.
            if (IsLocalHosted)
            {
                var msg = new message.C2S_RUDP_PlayerShow_Face();
                msg.FaceName = faceName;
                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PlayerShow_Face, msg, (int)message.ChannelType.ReliableSequenced);
            }

            base.changeFaceByName(faceName);
        }

        public override void PlayBoredAnim(int idx)
        {
            // Same pattern as faces; the dance index is cast to ushort for the message.
            if (IsLocalHosted)
            {
                var msg = new message.C2S_RUDP_PlayerShow_Dance();
                msg.DanceID = (ushort)idx;
                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PlayerShow_Dance, msg, (int)message.ChannelType.ReliableSequenced);
            }

            base.PlayBoredAnim(idx);
        }
	}
}
