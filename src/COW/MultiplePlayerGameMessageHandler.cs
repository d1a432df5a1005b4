/*
 * Routes messages that the match server pushes to this client into the game subsystems that own
 * the affected objects. Init binds each MatchUDPMessageID to a typed callback on the
 * MatchGameClient given to the constructor, so none of these handlers runs until Init has been
 * called. Handlers that touch players or the match mostly go through CheckMatchStarted or
 * CheckMatchAndCall, and their messages are dropped when no match is started or running.
 * World-object handlers for grids, animals, pickups, houses and shops call singleton managers such
 * as SaveLoadManager, BarnManager, MatchGridManager and FarmManager directly, without that gate.
 * The only state kept here is the client reference, which is also used to answer server time-sync
 * requests. The two replication handlers parse raw BinaryReader streams themselves.
 */
using message;
using System;
using SolneZa;

namespace COW
{
    /// <summary>
    /// 处理推送到客户端的游戏消息
    /// </summary>
    internal class MultiplePlayerGameMessageHandler
    {
        /// <summary>
        /// Assigned once in the constructor. Init uses it to register every handler, and
        /// OnMsgSyncServerTime uses it to send its echo reply, so it has to be the same client that
        /// receives the match traffic.
        /// </summary>
        private MatchGameClient m_GameClient;

        /// <summary>
        /// Only stores the client and registers nothing; messages reach this class only after Init
        /// has run.
        /// </summary>
        public MultiplePlayerGameMessageHandler(MatchGameClient client)
        {
            m_GameClient = client;
        }

        /// <summary>
        /// Each call binds one message ID to a payload type and a handler. One payload type can
        /// serve several IDs: S2C_RUDP_Single_Buff is used for both add and remove, and
        /// S2C_RUDP_UNLOCK_ID for both item and chemistry unlocks, so the handler is chosen by the
        /// ID, not by the payload type.
        /// </summary>
        public void Init()
        {
            // The first block covers the match lifecycle: ping, joining, other players joining and
            // quitting, and match end.
            m_GameClient.RegisterHandler<S2C_UDP_Ping_Res>((uint)MatchUDPMessageID.UDP_PING, OnMsgPingRes);
            m_GameClient.RegisterHandler<S2C_RUDP_JoinMatch_Res>((uint)MatchUDPMessageID.RUDP_JOIN_MATCH, OnMsgJoinMatchRes);
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerJoin_Res>((uint)MatchUDPMessageID.RUDP_PLAYER_JOIN, OnMsgPlayerJoin);
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerJoin_Done_Res>((uint)MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE, OnMsgPlayerJoinDone);
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerQuit_Res>((uint)MatchUDPMessageID.RUDP_PLAYER_QUIT, OnMsgPlayerQuit);
            m_GameClient.RegisterHandler<S2C_RUDP_MatchEnd_Res>((uint)MatchUDPMessageID.RUDP_MATCH_END, OnMsgMatchEnd);

            // Time sync and batched player state, then the actions other players start (pickup,
            // drop, collect, use, fishing), followed by the save/load spawn messages that build
            // the world one entity at a time.
            m_GameClient.RegisterHandler<S2C_UDP_SyncServerTime_Req>((uint)MatchUDPMessageID.UDP_SYNC_SERVER_TIME, OnMsgSyncServerTime);
            m_GameClient.RegisterHandler<S2C_UDP_PlayerState_Res>((uint)MatchUDPMessageID.UDP_PLAYER_STATE_SYNC, OnMsgSyncedPlayerState);
            m_GameClient.RegisterHandler<S2C_RUDP_3P_Current_Item>((uint)MatchUDPMessageID.RUDP_3P_CURRENT_ITEM, On3PCurrentItemChanged);
            m_GameClient.RegisterHandler<S2C_RUDP_Fire_Pickup_Res>((uint)MatchUDPMessageID.RUDP_FIRE_PICKUP, OnMsgStartPickup);
            m_GameClient.RegisterHandler<S2C_RUDP_Fire_Drop_Res>((uint)MatchUDPMessageID.RUDP_FIRE_DROP, OnMsgStartDrop);
            m_GameClient.RegisterHandler<S2C_RUDP_Pickup_PickEnd_Res>((uint)MatchUDPMessageID.RUDP_PICKUP_PICK_END, OnMsgPickEnd);
            m_GameClient.RegisterHandler<S2C_RUDP_Fire_Collect_Res>((uint)MatchUDPMessageID.RUDP_FIRE_COLLECT, OnMsgStartCollect);
            m_GameClient.RegisterHandler<S2C_RUDP_Fire_Use_Res>((uint)MatchUDPMessageID.RUDP_FIRE_USE, OnMsgStartUse);
            m_GameClient.RegisterHandler<S2C_RUDP_Fire_Fishing_Res>((uint)MatchUDPMessageID.RUDP_FIRE_FISHING, OnMsgStartFishing);
            m_GameClient.RegisterHandler<S2C_RUDP_Fishing_Success_Res>((uint)MatchUDPMessageID.RUDP_FISH_SUCCESS, OnFishSuccess);
            m_GameClient.RegisterHandler<S2C_RUDP_Fishing_Failed_Res>((uint)MatchUDPMessageID.RUDP_FISH_FAILED, OnFishFailed);
            // Initial map state and ground info are keyed by map ID. The SL_ payloads that follow
            // each create a single entity inside the grid named by their MapID.
            m_GameClient.RegisterHandler<S2C_RUDP_INI_State_Map>((uint)MatchUDPMessageID.RUDP_INISTATE_MAP, OnSL_Map);
            m_GameClient.RegisterHandler<S2C_RUDP_GroundInfo_NTF>((uint)MatchUDPMessageID.RUDP_INISTATE_GROUNDINFO_NTF, OnInitGroundInfoNTF);
            m_GameClient.RegisterHandler<SL_Player>((uint)MatchUDPMessageID.RUDP_SINGLE_PLAYER, OnSL_Player);
            m_GameClient.RegisterHandler<SL_SingleField>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_FIELD, OnSL_Field);
            m_GameClient.RegisterHandler<SL_SingleFurniture>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_FURNITURE, OnSL_Furniture);
            m_GameClient.RegisterHandler<SL_SingleMineral>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_MINERAL, OnSL_Mineral);
            m_GameClient.RegisterHandler<SL_SingleAnimal>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_ANIMAL, OnSL_Animal);
            m_GameClient.RegisterHandler<SL_SingleBuilding>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_BUILDING, OnSL_Building);
            m_GameClient.RegisterHandler<SL_SinglePickup>((uint)MatchUDPMessageID.RUDP_SPAWN_PICKUP_STATIC, OnSL_PickupStatic);
            m_GameClient.RegisterHandler<SL_SinglePickup_Throw>((uint)MatchUDPMessageID.RUDP_SPAWN_PICKUP_DYNAMIC, OnSL_PickupDynamic);
            m_GameClient.RegisterHandler<SL_SingleWildFish>((uint)MatchUDPMessageID.RUDP_SPAWN_WILDFISH, OnSL_WildFish);
            m_GameClient.RegisterHandler<PWildFish_ID>((uint)MatchUDPMessageID.RUDP_WILDFISH_REMOVE, OnRemoveWildFish);
            m_GameClient.RegisterHandler<S2C_WildFish_Fisherman_Info>((uint)MatchUDPMessageID.RUDP_WILDFISH_FISHERMAN_INFO, OnSetWildFishFishermanInfo);
            m_GameClient.RegisterHandler<PWildFish_State_Change>((uint)MatchUDPMessageID.RUDP_WILDFISH_STATE, OnWildFishStateChange);
            m_GameClient.RegisterHandler<S2C_RUDP_Single_Buff>((uint)MatchUDPMessageID.RUDP_ADD_BUFF_NTF, OnAddBuffEntity);
            m_GameClient.RegisterHandler<S2C_RUDP_Single_Buff>((uint)MatchUDPMessageID.RUDP_REMOVE_BUFF_NTF, OnRemoveBuffEntity);

            // Combat and replication binding. The PRI bind handler assigns the replication IDs
            // that the PRI data stream (registered at the end of Init) uses to find its target
            // entities.
            m_GameClient.RegisterHandler<S2C_RUDP_TakeDamage_Res>((uint)MatchUDPMessageID.RUDP_TAKE_DAMAGE, OnMsgTakeDamage);
            m_GameClient.RegisterHandler<S2C_RUDP_Dead_Res>((uint)MatchUDPMessageID.RUDP_DEAD, OnMsgDead);
            m_GameClient.RegisterHandler<S2C_RUDP_BattleStart_Res>((uint)MatchUDPMessageID.RUDP_BATTLE_START, OnMsgBattleStart);
            m_GameClient.RegisterHandler<S2C_RUDP_BindPRI_Res>((uint)MatchUDPMessageID.RUDP_BIND_PRI, OnMsgBindPRI);

            // Respawn, match start and AI membership all pass through the match-started gate
            // before they reach Match.
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerRespawn_Res>((uint)MatchUDPMessageID.RUDP_PLAYER_RESPAWN, OnPlayerRespawn);
            m_GameClient.RegisterHandler<S2C_RUDP_MatchStart_Res>((uint)MatchUDPMessageID.RUDP_MATCH_START, OnMatchStart);

            m_GameClient.RegisterHandler<S2C_RUDP_Add_AI>((uint)MatchUDPMessageID.RUDP_ADD_AI, OnAddAI);
            m_GameClient.RegisterHandler<S2C_RUDP_Del_AI>((uint)MatchUDPMessageID.RUDP_DEL_AI, OnDelAI);

            // Notifications about inventories, the ground, homes, buildings and map changes.
            // Several of these go to Match and the rest go to world managers.
            m_GameClient.RegisterHandler<S2C_RUDP_Send_Message>((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, OnGameMessageReceived);
            m_GameClient.RegisterHandler<S2C_UDP_PING_TIME>((uint)MatchUDPMessageID.UDP_UPDATE_PING_TIME, OnPingTime);
            m_GameClient.RegisterHandler<S2C_RUDP_Player_InventoryChange_NTF>((uint)MatchUDPMessageID.RUDP_PLAYER_INVENTORY_CHANGE_NTF, OnPlayerInventoryChangeNTF);
            m_GameClient.RegisterHandler<S2C_RUDP_Furniture_InventoryChange_NTF>((uint)MatchUDPMessageID.RUDP_FURNITURE_INVENTORY_CHANGE_NTF, OnFurnitureInventoryChangeNTF);
            m_GameClient.RegisterHandler<S2C_Inventory_Durability_NTF>((uint)MatchUDPMessageID.RUDP_PLAYER_INVENTORY_DURABILITY_NTF, OnPlayerInventoryDurabilityChangeNTF);
            m_GameClient.RegisterHandler<S2C_RUDP_SetNickName>((uint)MatchUDPMessageID.RUDP_SET_NICK_NAME_NTF, OnSetNickName);
            m_GameClient.RegisterHandler<S2C_RUDP_Ground_Update_NTF>((uint)MatchUDPMessageID.RUDP_GROUND_UPDATE_NTF, OnGroundUpdated);
            m_GameClient.RegisterHandler<S2C_RUDP_WaterCan_Filled_NTF>((uint)MatchUDPMessageID.RUDP_WATERCAN_FILLED_NTF, OnPlayerWaterCanFilled);
            m_GameClient.RegisterHandler<S2C_RUDP_HomeInfo_NTF>((uint)MatchUDPMessageID.RUDP_HOMEINFO_NTF, OnHomeInfoNTF);
            m_GameClient.RegisterHandler<S2C_RUDP_DropBuilding_Res>((uint)MatchUDPMessageID.RUDP_DROP_BUILDING, OnDropBuildingRes);
            m_GameClient.RegisterHandler<SL_HomeMapInfo>((uint)MatchUDPMessageID.RUDP_CHANGE_BUILDING_MAP_NTF, OnChangeBuildingMapNTF);
            m_GameClient.RegisterHandler<S2C_RUDP_MapChange_Res>((uint)MatchUDPMessageID.RUDP_PLAYER_MAP_CHANGE, OnPlayerMapChange);

            // Animal output, impression and eating are applied to the animal that BarnManager
            // finds by unique ID.
            m_GameClient.RegisterHandler<S2C_RUDP_Animal_OutputStart>((uint)MatchUDPMessageID.RUDP_ANIMAL_OUTPUT_START, OnAnimalOutputStart);
            m_GameClient.RegisterHandler<S2C_RUDP_Animal_OutputEnd>((uint)MatchUDPMessageID.RUDP_ANIMAL_OUTPUT_END, OnAnimalOutputEnd);
            m_GameClient.RegisterHandler<S2C_RUDP_Animal_Impression_NTF>((uint)MatchUDPMessageID.RUDP_ANIMAL_IMPRESSION, OnAnimalImpressionChanged);
            m_GameClient.RegisterHandler<S2C_RUDP_Animal_Eat>((uint)MatchUDPMessageID.RUDP_ANIMAL_EAT, OnAnimalEat);

            m_GameClient.RegisterHandler<S2C_RUDP_UpdateSkills>((uint)MatchUDPMessageID.RUDP_UPDATE_EXP_NTF, OnPlayerSkillChange);

            m_GameClient.RegisterHandler<SL_StorageBox>((uint)MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE, OnSL_StorageBox);
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerShow_Dance>((uint)MatchUDPMessageID.RUDP_PlayerShow_Dance, OnPlayerShowDance);
            m_GameClient.RegisterHandler<S2C_RUDP_PlayerShow_Face>((uint)MatchUDPMessageID.RUDP_PlayerShow_Face, OnPlayerShowFace);
            m_GameClient.RegisterHandler<C2S_RUDP_Inventory_Current_Slot>((uint)MatchUDPMessageID.RUDP_PLAYER_INVENTORY_CURRENT_SLOT, OnPlayerInventoryCurrentSlot);

            // Server talk, attaching pickups to interactive entities, and detaching them.
            m_GameClient.RegisterHandler<S2C_RUDP_GSTalk>((uint)MatchUDPMessageID.RUDP_GS_TALK, OnGSTalk);
            m_GameClient.RegisterHandler<S2C_RUDP_Pickup_Attach>((uint)MatchUDPMessageID.RUDP_PICKUP_ATTACH_INTERACT, OnPickupAttachInteract);
            m_GameClient.RegisterHandler<S2C_RUDP_Pickup_Deattach>((uint)MatchUDPMessageID.RUDP_PICKUP_DEATTACH_INTERACT, OnPickupDeattachInteract);

            m_GameClient.RegisterHandler<S2C_RUDP_Enable_HouseRoom_Res>((uint)MatchUDPMessageID.RUDP_ENABLE_HOUSE_ROOM, OnEnableHouseRoom);
            m_GameClient.RegisterHandler<S2C_RUDP_Change_WallPaper_NTF>((uint)MatchUDPMessageID.RUDP_CHANGE_WALLPAPER_NTF, OnChangeHouseRoomWallPaper);

            // Task and unlock notifications. All of them are applied to the local player, and none
            // carries a target player ID.
            m_GameClient.RegisterHandler<S2C_RUDP_TASK_NTF>((uint)MatchUDPMessageID.RUDP_UNLOCK_MAIN_TASK, OnTaskUnlocked);
            m_GameClient.RegisterHandler<S2C_RUDP_UNLOCK_ID>((uint)MatchUDPMessageID.RUDP_UNLOCK_ITEM, OnUnlockItem);
            m_GameClient.RegisterHandler<S2C_RUDP_UNLOCK_ID>((uint)MatchUDPMessageID.RUDP_UNLOCK_CHEM, OnUnlockChem);
            m_GameClient.RegisterHandler<S2C_RUDP_DAILY_TASK_NTF>((uint)MatchUDPMessageID.RUDP_FINISH_DAILY_TASK, OnFinishDailyTask);
            m_GameClient.RegisterHandler<SL_SingleDailyTask>((uint)MatchUDPMessageID.RUDP_UNLOCK_DAILY_TASK, OnAddDailyTask);
            m_GameClient.RegisterHandler<S2C_RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF>((uint)MatchUDPMessageID.RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF, OnDailyTaskRefreshCountChanged);
            m_GameClient.RegisterHandler<SL_ActiveChemReaction>((uint)MatchUDPMessageID.RUDP_CHEM_REACTION_UPDATE, OnChemReactionUpdate);

            m_GameClient.RegisterHandler<S2C_RUDP_Start_Tutorial_NTF>((uint)MatchUDPMessageID.RUDP_START_TUTORIAL_NTF, OnStartTutorial);
            m_GameClient.RegisterHandler<S2C_RUDP_Pickup_Landed_NTF>((uint)MatchUDPMessageID.RUDP_PICKUP_LANDED_NTF, OnPickupLanded);

            // Market stall content and open state, the inventory-full notice, and the seed charge
            // default item.
            m_GameClient.RegisterHandler<SL_Shop>((uint)MatchUDPMessageID.RUDP_SHOP_SINGLE, OnMarketShopSingle);
            m_GameClient.RegisterHandler<S2C_RUDP_Shop_Open_NTF>((uint)MatchUDPMessageID.RUDP_SHOP_OPEN_NTF, OnMarketShopOpen);
            m_GameClient.RegisterHandler<S2C_RUDP_Player_Inventory_Full_NTF>((uint)MatchUDPMessageID.RUDP_PLAYER_INVENTORY_FULL, OnPlayerInventoryFullNTF);
            m_GameClient.RegisterHandler<S2C_RUDP_Seed_Charge_DefItem_Change_NTF>((uint)MatchUDPMessageID.RUDP_SEED_CHARGE_DEF_ITEM_CHANGE_NTF, OnPlayerSeedChargeDefChanged);

            // AI hosting and movement, player-to-entity interaction, and entity stage, death and
            // spawn events.
            m_GameClient.RegisterHandler<S2C_RUDP_AI_Host_List_NTF>((uint)MatchUDPMessageID.RUDP_AI_HOST_LIST_NTF, OnAIHostUpdate);
            m_GameClient.RegisterHandler<S2C_RUDP_AI_Move_INFO>((uint)MatchUDPMessageID.RUDP_AI_MOVE_TO_NTF, OnAIMoveTo);
            m_GameClient.RegisterHandler<S2C_RUDP_Interaction_Res>((uint)MatchUDPMessageID.RUDP_INTERACTION_PLAYER, OnInteractionPlayer);
            m_GameClient.RegisterHandler<S2C_RUDP_Interact_StageChange_Res>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_STAGE_CHANGE, OnInteractEntityStageChange);
            m_GameClient.RegisterHandler<S2C_RUDP_Interact_Die_Res>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_DIE, OnInteractEntityDie);
            m_GameClient.RegisterHandler<S2C_RUDP_Interact_Spawn_NTF>((uint)MatchUDPMessageID.RUDP_INTERACT_ENTITY_SPAWN_NTF, OnInteractEntitySpawn);

            m_GameClient.RegisterHandler<S2C_RUDP_Field_Die_Res>((uint)MatchUDPMessageID.RUDP_FIELD_DIE, OnFieldDie);
            m_GameClient.RegisterHandler<S2C_RUDP_Pickup_Die_Res>((uint)MatchUDPMessageID.RUDP_PICKUP_DIE, OnPickupDie);

            // Both replication IDs are registered with BinaryReader as the payload type, so their
            // handlers get the undecoded bytes and must walk the stream themselves.
            m_GameClient.RegisterHandler<System.IO.BinaryReader>((uint)MatchUDPMessageID.RUDP_VAR_SYNC_PRI_DATA, OnMsgSyncPRIData);
            m_GameClient.RegisterHandler<System.IO.BinaryReader>((uint)MatchUDPMessageID.RUDP_VAR_SYNC_GRI_DATA, OnMsgSyncGRIData);
        }

        /// <summary>
        /// Runs the callback only when CheckMatchStarted passes and a current match exists.
        /// Otherwise the message is dropped: nothing is queued or retried, so a notification that
        /// arrives before the match starts is lost.
        /// </summary>
        private void CheckMatchAndCall(Action<Match> callback)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            Match match = GameFacade.CurrentMatch();
            if (match == null)
            {
                return;
            }

            callback(match);
        }

        /// <summary>
        /// A join result that arrives while the current match is already in game is ignored, so a
        /// repeated result cannot raise ON_JOIN_MATCH_RES a second time. In every other case the
        /// reason is logged and the whole message goes out as the event payload.
        /// </summary>
        private void OnMsgJoinMatchRes(S2C_RUDP_JoinMatch_Res msg)
        {
            Match match = GameFacade.CurrentMatch();
            if (match != null && match.IsInGame())
            {
                return;
            }
            Debugger.Log("Join Match Result, " + msg.Reason);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ON_JOIN_MATCH_RES, msg);
        }

        /// <summary>
        /// Round-trip time is the current Environment.TickCount minus the send tick the server
        /// echoes back; for example, sent at 10000 and received at 10045 gives 45 ms. The sample
        /// goes to PingCounter even when there is no match, and the match is told only if one
        /// exists.
        /// </summary>
        private void OnMsgPingRes(S2C_UDP_Ping_Res msg)
        {
            int tick = Environment.TickCount - msg.SendTickCount;
            PingCounter.instance.PushPingValue(tick);

            Match currentMatch = GameFacade.CurrentMatch();
            if (currentMatch != null)
            {
                currentMatch.OnPingRecved(tick);
            }
        }

        /// <summary>
        /// The arguments are logged before the gate, so a join dropped because the match has not
        /// started still leaves a trace.
        /// </summary>
        private void OnMsgPlayerJoin(S2C_RUDP_PlayerJoin_Res msg)
        {
            Debugger.Log("Player Join " + msg.Player.UserID + ", " + msg.Player.PlayerID + ", " + msg.Player.HeroID + ", CheckMatchStarted()=" + CheckMatchStarted());
            if (!CheckMatchStarted())
            {
                return;
            }

            // AddPlayer may return null, and in that case nothing further is restored for this
            // player.
            Player player = GameFacade.CurrentMatch().AddPlayer(msg.Player.UserID, (PlayerID)msg.Player.PlayerID, (ETeamID)msg.Player.TeamID, msg.Player.HeroID, msg);
            if (player != null)
            {
                PlayerNetwork pnetwork = player as PlayerNetwork;
				// A remote player gets the item it holds in third person from the data ID and
				// count. The local player instead selects its inventory slot. Both paths restore
				// the fishing state when it is not None.
				if (!player.IsLocalHosted) {
					pnetwork.Set3PCurrentItem(msg.Player.CurrentItemDataID, msg.Player.CurrentItemCount);
					Player.EFishingState fstate = (Player.EFishingState)msg.Player.FishingState;
					if(fstate != Player.EFishingState.None) {
						pnetwork.SyncFishingState(fstate);
					}
				} else {
					pnetwork.GetInventory().Select(msg.Player.CurrentInventorySlot);
					Player.EFishingState fstate = (Player.EFishingState)msg.Player.FishingState;
					if(fstate != Player.EFishingState.None) {
						pnetwork.SyncFishingState(fstate);
					}
				}
            }
        }

        /// <summary>
        /// Forwarded to the match only after the started-or-running gate.
        /// </summary>
        private void OnMsgPlayerJoinDone(S2C_RUDP_PlayerJoin_Done_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            GameFacade.CurrentMatch().OnPlayerJoinDone(msg);
        }

        /// <summary>
        /// The UI model is notified before DelPlayer, so the player is still present in the match
        /// while the UI handles the quit.
        /// </summary>
        private void OnMsgPlayerQuit(S2C_RUDP_PlayerQuit_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            Debugger.Log("Player Quit, " + msg.PlayerID);
            UIModelManager.instance.GetModel<UIModelMatch>().OnPlayerQuit((PlayerID)msg.PlayerID);

            GameFacade.CurrentMatch().DelPlayer((PlayerID)msg.PlayerID);
        }

        /// <summary>
        /// Not gated on the match. The reply carries the server tick count back unchanged and is
        /// sent before the local game applies the same value.
        /// </summary>
        private void OnMsgSyncServerTime(S2C_UDP_SyncServerTime_Req msg)
        {
            //这里做一个反向同步服务器时间
            C2S_UDP_SyncServerTime_Res res_msg = new C2S_UDP_SyncServerTime_Res();
            res_msg.ServerGameTickCount = msg.ServerGameTickCount;
            m_GameClient.Send((uint)MatchUDPMessageID.UDP_SYNC_SERVER_TIME, res_msg);

            (GameFacade.CurrentGame as MultiplePlayerGame).SyncServerTime(msg.ServerGameTickCount);
        }

        /// <summary>
        /// Every player state in one batch is pushed with the batch's single TickCount, so all
        /// entries of a message share one timestamp.
        /// </summary>
        private void OnMsgSyncedPlayerState(S2C_UDP_PlayerState_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            foreach (PSyncedPlayerState psp in msg.PlayerStates)
            {
                GameFacade.CurrentMatch().PushPlayerSyncedStateData(psp, msg.TickCount);
            }
        }

        private void On3PCurrentItemChanged(S2C_RUDP_3P_Current_Item msg)
        {
            // Unlike the handlers below, this one has no match gate and no null check on the sync
            // module.
            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID); //其他玩家切换了手上拿的道具
            player.Sync3PCurrentItem(msg);
        }

        /// <summary>
        /// This shape repeats in the handlers below. First the match gate, then the sync module is
        /// looked up by PlayerID. An unknown ID logs an error tagged with the handler name and
        /// discards the message; otherwise the whole message is forwarded to the module.
        /// </summary>
        private void OnMsgStartPickup(S2C_RUDP_Fire_Pickup_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //其他玩家准备地上拿东西 勾东西上来
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgStartPickup]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncStartPickup(msg);
        }
        /// <summary>
        /// Same gate-lookup-forward sequence as OnMsgStartPickup, ending the pickup on the player's
        /// sync module.
        /// </summary>
        private void OnMsgPickEnd(S2C_RUDP_Pickup_PickEnd_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgPickupSpawn]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncPickupEnd(msg);
        }
        /// <summary>
        /// Same sequence, starting the drop on the sender's sync module.
        /// </summary>
        private void OnMsgStartDrop(S2C_RUDP_Fire_Drop_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //其他玩家准备把东西扔下
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgStartDrop]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncStartDrop(msg);
        }
        /// <summary>
        /// No match gate. The target grid is found from MapID and the thrower from PlayerID, and
        /// both go to SaveLoadManager together with the throw parameters from the message.
        /// </summary>
        private void OnSL_PickupDynamic(SL_SinglePickup_Throw msg)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(msg.MapID);
            Player player = GameFacade.CurrentMatch().GetPlayer((PlayerID)msg.PlayerID);
            Winter.SaveLoadManager.instance.CreatePickupDynamic(mg, msg.PickupInfo, player, msg.AutoGather, msg.OwnerID, msg.IsFar, msg.Angle);
        }
        /// <summary>
        /// Same gate-lookup-forward sequence, starting a harvest on the sender's sync module.
        /// </summary>
        private void OnMsgStartCollect(S2C_RUDP_Fire_Collect_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //其他玩家开始收获
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgStartCollect]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncStartCollect(msg);
        }

        /// <summary>
        /// Same sequence, starting item use on the sender's sync module.
        /// </summary>
        private void OnMsgStartUse(S2C_RUDP_Fire_Use_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //其他玩家开始使用道具
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgStartUse]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncStartUse(msg);
        }

        /// <summary>
        /// Same sequence, except that exceptions from SyncFishing are caught and logged with
        /// message and stack trace, so a failing fishing sync does not propagate out of this
        /// handler.
        /// </summary>
        private void OnMsgStartFishing(S2C_RUDP_Fire_Fishing_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //其他玩家开始钓鱼
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgStartFishing]wrong id:{0}", msg.PlayerID);
                return;
            }
            try
            {
                player.SyncFishing(msg);
            }
            catch (Exception ex)
            {
                BSLog.GeneralError("[OnMsgStartFishing]{0},{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same gate-lookup-forward sequence, reporting a successful catch to the fisher's sync
        /// module.
        /// </summary>
        private void OnFishSuccess(S2C_RUDP_Fishing_Success_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //钓鱼结束，钓到了！
            if (player == null)
            {
                BSLog.GeneralError("[OnFishSuccess]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncFishSuccess(msg);
        }

        /// <summary>
        /// Same sequence, reporting a failed catch to the fisher's sync module.
        /// </summary>
        private void OnFishFailed(S2C_RUDP_Fishing_Failed_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //钓鱼结束，钓鱼失败了！
            if (player == null)
            {
                BSLog.GeneralError("[OnFishFailed]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncFishFailed(msg);
        }

        /// <summary>
        /// Loads the serialized map into the grid with that map ID, and an unknown map ID is
        /// ignored. After loading, any grid that is not the base map has its parent object
        /// deactivated, so only the base map stays active right after initial load.
        /// </summary>
        private void OnSL_Map(S2C_RUDP_INI_State_Map msg)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(msg.MapID);
            if (mg != null)
            {
                Winter.SaveLoadManager.instance.Load(mg, msg.SL_MapData);

                if (mg != null && mg.MapType != EMapType.BaseMap)
                {
                    var parent = mg.CachedTransform.parent;
                    if (parent != null)
                    {
                        parent.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Player save data is handed to SaveLoadManager unchanged.
        /// </summary>
        private void OnSL_Player(SL_Player sl_player)
        {
            Winter.SaveLoadManager.instance.OnReceivedSLPlayerFromGameServer(sl_player);
        }

        /// <summary>
        /// Each single-entity spawn resolves its grid from MapID and passes the entity info to the
        /// matching SaveLoadManager create call. Only the field variant asks for the spawn effect.
        /// </summary>
        private void OnSL_Field(SL_SingleField sl_single_field)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_field.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadField(mg, sl_single_field.FieldInfo, spawnEffect: true);
        }
        /// <summary>
        /// Furniture spawn, using the same grid lookup by MapID.
        /// </summary>
        private void OnSL_Furniture(SL_SingleFurniture sl_single_furniture)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_furniture.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadFurniture(mg, sl_single_furniture.FurnitureInfo);
        }
        /// <summary>
        /// Mineral spawn, using the same grid lookup by MapID.
        /// </summary>
        private void OnSL_Mineral(SL_SingleMineral sl_single_mineral)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_mineral.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadMineral(mg, sl_single_mineral.MineralInfo);
        }
        /// <summary>
        /// Animal spawn, using the same grid lookup by MapID.
        /// </summary>
        private void OnSL_Animal(SL_SingleAnimal sl_single_animal)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_animal.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadAnimal(mg, sl_single_animal.AnimalInfo);
        }
        /// <summary>
        /// Building spawn, using the same grid lookup by MapID.
        /// </summary>
        private void OnSL_Building(SL_SingleBuilding sl_single_building)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_building.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadBuilding(mg, sl_single_building.BuildingInfo);
        }
        /// <summary>
        /// Static pickup spawn; thrown pickups use OnSL_PickupDynamic instead.
        /// </summary>
        private void OnSL_PickupStatic(SL_SinglePickup sl_single_pickup)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_pickup.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadPickup(mg, sl_single_pickup.PickupInfo);
        }
        /// <summary>
        /// Wild fish spawn, using the same grid lookup by MapID.
        /// </summary>
        private void OnSL_WildFish(SL_SingleWildFish sl_single_wildfish)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(sl_single_wildfish.MapID);
            Winter.SaveLoadManager.instance.CreateAndLoadWildFish(mg, sl_single_wildfish.WildFishInfo);
        }
        /// <summary>
        /// Removes the fish locally by FishID.
        /// </summary>
        private void OnRemoveWildFish(PWildFish_ID msg)
        {
            Winter.FishingManager.instance.RemoveWildFishLocally(msg.FishID);
        }
        /// <summary>
        /// Records which player is fishing this fish and how many fake bites it performs.
        /// </summary>
        private void OnSetWildFishFishermanInfo(S2C_WildFish_Fisherman_Info msg)
        {
            Winter.FishingManager.instance.SetFishermanInfo(msg.FishID, (PlayerID)msg.PlayerID, msg.FakeBiteTimes);
        }
        /// <summary>
        /// The raw state ID is cast straight to EWildFishState, so server and client must use the
        /// same numbering.
        /// </summary>
        private void OnWildFishStateChange(PWildFish_State_Change msg)
        {
            Winter.FishingManager.instance.SimSetFishState(msg.FishID, (Winter.EWildFishState)msg.StateID);
        }

        /// <summary>
        /// The carrier is looked up by unique ID. An unknown ID is ignored without logging, both
        /// here and in OnRemoveBuffEntity. The source type is cast from the raw value.
        /// </summary>
        private void OnAddBuffEntity(S2C_RUDP_Single_Buff msg)
        {
            Winter.IInteractBuffCarrier entity = Winter.InteractBuff.GetInteractBuffCarrier(msg.UniqueID);
            if(entity !=null) {
                entity.AddInteractBuff(msg.BuffDataID, (Winter.EInteractBuffSource)msg.SourceType, 0f);
            }
        }
        /// <summary>
        /// Removal matches on both the buff data ID and the source type from the message.
        /// </summary>
        private void OnRemoveBuffEntity(S2C_RUDP_Single_Buff msg)
        {
            Winter.IInteractBuffCarrier entity = Winter.InteractBuff.GetInteractBuffCarrier(msg.UniqueID);
            if (entity != null) {
                entity.RemoveInteractBuff(msg.BuffDataID, (Winter.EInteractBuffSource)msg.SourceType);
            }
        }

        /// <summary>
        /// Same gate-lookup-forward sequence, applying damage through the victim's sync module.
        /// </summary>
        private void OnMsgTakeDamage(S2C_RUDP_TakeDamage_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }

            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  // 玩家受到伤害
            if (player == null)
            {
                BSLog.GeneralError("[OnMsgTakeDamage]wrong id:{0}", msg.PlayerID);
                return;
            }
            player.SyncTakeDamage(msg);
        }

        /// <summary>
        /// The kill-feed UI receives killer, victim and weapon before the match processes the
        /// death.
        /// </summary>
        private void OnMsgDead(S2C_RUDP_Dead_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            Debugger.Log("Player Dead, " + msg.PlayerID);
            UIModelManager.instance.GetModel<UIModelMatch>().OnKill((PlayerID)msg.KillerID, (PlayerID)msg.PlayerID, msg.WeaponDataID);

            GameFacade.CurrentMatch().OnPlayerDead((PlayerID)msg.PlayerID);
        }

        /// <summary>
        /// A warning is logged when the match is not started, so a discarded end message is still
        /// visible in the log.
        /// </summary>
        private void OnMsgMatchEnd(S2C_RUDP_MatchEnd_Res msg)
        {
            if (!CheckMatchStarted())
            {
                Debugger.LogWarning("@@@@ OnMsgMatchEnd() CheckMatchStarted() == false");
                return;
            }

            GameFacade.CurrentMatch().EndMatch(msg);
        }

        /// <summary>
        /// 游戏服通知进入BattleSvr
        /// </summary>
        private void OnMsgBattleStart(S2C_RUDP_BattleStart_Res msg)
        {
            //退出游戏服房间重新到BattleSvr房间
            GameFacade.CurrentMatch().ExitMatch();
            GameConfig.GameServerMatchID = msg.RoomID;
            GameEngine.instance.LoadAndRun<MultiplePlayerGameBattle>(null);
        }

        /// <summary>
        /// True only when a current match exists and reports IsStartedOrRunning. Both a null match
        /// and a not-yet-started match count as false.
        /// </summary>
        private bool CheckMatchStarted()
        {
            Match match = GameFacade.CurrentMatch();
            if (match == null || !match.IsStartedOrRunning())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the EntityPlayer type is resolved, by treating EntityGameID as a PlayerID. Other
        /// types log a warning and are skipped. A resolved entity is bound to RepID, the kind of
        /// key that OnMsgSyncPRIData reads at the start of each record.
        /// </summary>
        private void OnMsgBindPRI(S2C_RUDP_BindPRI_Res msg)
        {
            Debugger.Log("OnMsgBindPRI received");
            foreach (PPRIBindInfo msgInfo in msg.PRIBindInfoList)
            {
                SolneZa.ReplicationEntity pri = null;
                switch (msgInfo.EntityType)
                {
                    case (uint)SolneZa.ReplicationEntity.ReplicationType.EntityPlayer:
                        pri = GameFacade.CurrentMatch().GetPlayer((PlayerID)msgInfo.EntityGameID);
                        break;
                    default:
                        Debugger.LogWarning("this tag is not found, " + msgInfo.EntityType);
                        break;
                }
                if (pri != null)
                {
                    pri.OnReplicationBind(msgInfo.RepID);
                }
            }
        }

        /// <summary>
        /// The stream is a sequence of records, each beginning with a 4-byte repID. A known entity
        /// reads the rest of its own record. For an unknown ID the next 2 bytes give the payload
        /// size, and that many bytes are skipped. The loop ends when PeekChar returns -1 at the end
        /// of the stream.
        /// </summary>
        private void OnMsgSyncPRIData(System.IO.BinaryReader reader)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            MatchGame game = GameFacade.CurrentGame as MatchGame;
            if (game == null)
            {
                return;
            }

            while (reader.PeekChar() > -1)
            {
                // A known entity must consume exactly its own record, or every later repID is read
                // from the wrong offset.
                uint repID = reader.ReadUInt32();

                SolneZa.ReplicationEntity repEntity = game.GetRepEntity(repID);
                if (repEntity != null)
                {
                    repEntity.OnSyncReplicationData(reader);
                }
                else
                {
                    //忽略不属于自己的数据
                    ushort size = reader.ReadUInt16();
                    // Example: an unknown repID followed by size 12 skips 12 payload bytes, so the
                    // next record starts 4 + 2 + 12 = 18 bytes after this one began.
                    reader.BaseStream.Seek(size, System.IO.SeekOrigin.Current);
                }
            }
        }

        /// <summary>
        /// Game-wide replication data is handed whole to the current MatchGame. The message is
        /// logged before the gate, so it shows up in the log even when it is dropped.
        /// </summary>
        private void OnMsgSyncGRIData(System.IO.BinaryReader reader)
        {
            Debugger.Log("OnMsgSyncGRIData received");
            if (!CheckMatchStarted())
            {
                return;
            }

            MatchGame game = GameFacade.CurrentGame as MatchGame;
            if (game == null)
            {
                return;
            }
            game.OnSyncReplicationData(reader);
        }

        /// <summary>
        /// The packed position is unpacked into a vector and passed along with the server tick
        /// count and player ID.
        /// </summary>
        private void OnPlayerRespawn(S2C_RUDP_PlayerRespawn_Res msg)
        {
            if (!CheckMatchStarted())
            {
                return;
            }
            Match match = GameFacade.CurrentMatch();
            if (match == null)
            {
                return;
            }
            match.OnPlayerRespawned(msg.TickCount, (PlayerID)msg.PlayerID, ProtoUtil.UnPackVector3(msg.Position));
        }

        /// <summary>
        /// Passes the pending time and the server tick count to the match only after the
        /// CheckMatchAndCall gate.
        /// </summary>
        private void OnMatchStart(S2C_RUDP_MatchStart_Res msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnMatchStart(msg.PendingTime, msg.ServerTickCount);
            });
        }

        /// <summary>
        /// AI players are added by user ID and player ID, only inside a started match.
        /// </summary>
        private void OnAddAI(S2C_RUDP_Add_AI msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnAddAI(msg.UserID, (PlayerID)msg.PlayerID);
            });
        }

        /// <summary>
        /// AI players are removed by the same pair of IDs, under the same gate.
        /// </summary>
        private void OnDelAI(S2C_RUDP_Del_AI msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnDelAI(msg.UserID, (PlayerID)msg.PlayerID);
            });
        }

        /// <summary>
        /// Not gated. The message definition for MsgID supplies both the message type and a
        /// localization key, and the localized text is dispatched together with the sender's player
        /// ID.
        /// </summary>
        private void OnGameMessageReceived(S2C_RUDP_Send_Message msg)
        {
            GameMessageDef def = GameMessageDef.GetMessage(msg.MsgID);
            string content = LocManager.instance.DoLoc(def.MsgLocID);
            GameFacade.DispatchEvent(EventID.RECEIVED_GAME_MESSAGE, def.MsgType, content, msg.PlayerID);
        }

        /// <summary>
        /// Passes the delay in milliseconds to the match through CheckMatchAndCall.
        /// </summary>
        private void OnDelayGameEnd(S2C_RUDP_Delay_GameEnd msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnDelayGameEnd(msg.TimeMs);
            });
        }

        /// <summary>
        /// Requires a current match but not a started one, so per-player ping times are applied
        /// before start as well.
        /// </summary>
        private void OnPingTime(S2C_UDP_PING_TIME msg)
        {
            Match match = GameFacade.CurrentMatch();
            if (match != null)
            {
                match.OnUpdatePingTime((PlayerID)msg.PlayerID, msg.TimeMs);
            }
        }

        /// <summary>
        /// The acting player's held item is resolved first. A locally hosted player uses the
        /// selected inventory item and a remote player uses the item in its third-person hand. If
        /// the player is not found, both player and item stay null and are passed that way.
        /// </summary>
        private void OnInteractionPlayer(S2C_RUDP_Interaction_Res msg)
        {
            Winter.EGlobalUniqueIDType type = Winter.SaveLoadManager.GetGlobalUniqueIDType(msg.UniqueID);
            var player = GameFacade.CurrentMatch().GetPlayer((PlayerID)msg.PlayerID);
            Winter.ItemBase item = null;
            if (player != null)
            {
                if (player.IsLocalHosted)
                    item = player.GetInventory().GetCurrentSelectItemBase();
                else
                { 
                    PlayerNetwork playerNetwork = player as PlayerNetwork;
                    item = playerNetwork.ItemIn3PHand;
                }
            }

            // The unique ID's type decides the target. Animals come from BarnManager; anything
            // else must be a box element on a grid that has Content, or the interaction is dropped
            // with a warning.
            if (type == Winter.EGlobalUniqueIDType.Animal)
            {
                Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.UniqueID);
                if (animal == null)
                {
                    BSLog.GeneralWarning("[OnInteractionPlayer]wrong uniqueid");
                    return;
                }
                animal.GetInteractEntity().OnInteract((Winter.EInteractType)msg.InteractionType, player, item);
            }
            else
            {
                BoxElement be = MatchGridManager.instance.GetBoxElement(msg.UniqueID);
                if (be == null || null == be.Content)
                {
                    BSLog.GeneralWarning("[OnInteractionPlayer]wrong uniqueid");
                    return;
                }
                be.OnInteract((Winter.EInteractType)msg.InteractionType, player, item);
            }
        }
        /// <summary>
        /// Missing holders or entities are ignored without logging. EliteItemID is overwritten only
        /// when the message value is positive, so 0 keeps the current value.
        /// </summary>
        private void OnInteractEntityStageChange(S2C_RUDP_Interact_StageChange_Res msg)
        {
            Winter.IInteractEntityHolder entityHolder = Winter.InteractEntity.GetInteractEntityHolder(msg.UniqueID);
            if (entityHolder != null)
            {
                Winter.InteractEntity entity = entityHolder.GetHoldingInteractEntity();
                if (entity != null)
                {
                    if (msg.EliteItemID > 0)
                        entity.EliteItemID = msg.EliteItemID;

                    entity.GotoStage(msg.StageID, true);
                }
            }
        }
        /// <summary>
        /// A box element is tried before an animal. A box found with no content ends the handler
        /// without a warning. In both branches the OnDead interaction fires before Die.
        /// </summary>
        private void OnInteractEntityDie(S2C_RUDP_Interact_Die_Res msg)
        {
            var box = MatchGridManager.instance.GetBoxElement(msg.UniqueID);
            if (box != null)
            {
                if (box.Content != null)
                {
                    box.Content.OnInteract(Winter.EInteractType.OnDead, null, null);
                    box.Content.Die();
                }
            }
            else
            {
                Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.UniqueID);

                if (animal != null)
                {
                    animal.GetInteractEntity().OnInteract(Winter.EInteractType.OnDead, null, null);
                    animal.GetInteractEntity().Die();
                }
                else
                {
                    BSLog.GeneralWarning("[OnInteractEntityDie] Wrong unique id: " + msg.UniqueID);
                }
            }
        }
        /// <summary>
        /// Spawns only into a box element that has no content, so a spawn message for an occupied
        /// box is ignored.
        /// </summary>
        private void OnInteractEntitySpawn(S2C_RUDP_Interact_Spawn_NTF msg)
        {
            var be = MatchGridManager.instance.GetBoxElement(msg.UniqueID);
            if (be == null)
            {
                BSLog.GeneralWarning("[OnInteractEntityStageChange]animal not done! or wrong uniqueid");
                return;
            }

            if (be.Content == null)
            {
                ushort id = msg.InteractEntityInfo.ID;
                int sindex = msg.InteractEntityInfo.StageIndex;
                // For plant fields the level is set before SpawnInteract so the spawned entity is
                // created on a field that already has it.
                if (be.BoxType == EBoxElementType.PlantField)
                {
                    Winter.Field field = be as Winter.Field;
                    field.Level = msg.Level;
                }

                be.SpawnInteract(id, sindex, true, 0);

                //锄地：客户端自行通知网格“委托事件”
                if (be.BoxType == EBoxElementType.PlantField && be.GetMatchGrid() != null)
                {
                    // The cell comes from the box's grid coordinates and is null-checked before
                    // the event fires.
                    MatchGrid.Cell cell = be.GetMatchGrid().GetCellWithGridCoord(be.mGridX, be.mGridZ);
                    if (cell != null)
                    {
                        cell.InvokeEvent(Winter.EInteractType.OnHoe);
                    }
                }
            }
        }
        /// <summary>
        /// Any box element with this unique ID is killed, whatever its box type.
        /// </summary>
        private void OnFieldDie(S2C_RUDP_Field_Die_Res msg)
        {
            var field = MatchGridManager.instance.GetBoxElement(msg.UniqueID);
            if (field == null)
            {
                BSLog.GeneralWarning("[OnInteractEntityStageChange]wrong field uniqueid");
                return;
            }
            field.Die();
        }

        /// <summary>
        /// A pickup that cannot be found is ignored without logging.
        /// </summary>
        private void OnPickupDie(S2C_RUDP_Pickup_Die_Res msg)
        {
            Winter.PickupEntity pickup = Winter.PickupEntity.GetPickup(msg.UniqueID);
            if (pickup != null)
            {
                pickup.Die();
            }
        }

        /// <summary>
        /// Slot contents are applied to the player's inventory through the match, only after the
        /// CheckMatchAndCall gate.
        /// </summary>
        private void OnPlayerInventoryChangeNTF(S2C_RUDP_Player_InventoryChange_NTF msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerInventoryChangeNTF((PlayerID)msg.PlayerID, msg.SlotItems);
            });
        }
        /// <summary>
        /// The furniture inventory is identified by its interact ID, not by a player.
        /// </summary>
        private void OnFurnitureInventoryChangeNTF(S2C_RUDP_Furniture_InventoryChange_NTF msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnFurnitureInventoryChangeNTF(msg.InteractID, msg.SlotItems);
            });
        }
        /// <summary>
        /// Durability updates target a single slot of the player's inventory.
        /// </summary>
        private void OnPlayerInventoryDurabilityChangeNTF(S2C_Inventory_Durability_NTF msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerInventoryDurabilityChangeNTF((PlayerID)msg.PlayerID, msg.Slot, msg.Durability);
            });
        }
        /// <summary>
        /// Initializes the grid's grass manager from the server's ground data. An unknown map ID is
        /// ignored.
        /// </summary>
        private void OnInitGroundInfoNTF(S2C_RUDP_GroundInfo_NTF msg)
        {
            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(msg.MapID);
            if (mg != null)
            {
                mg.GrassMgr.InitOnline(msg.Data);
            }
        }

        /// <summary>
        /// Each changed cell is applied with its own ground type and the reason shared by the whole
        /// message. An exception is logged and swallowed, so cells before the failing one stay
        /// applied and the rest are skipped.
        /// </summary>
        private void OnGroundUpdated(S2C_RUDP_Ground_Update_NTF msg)
        {
            try
            {
                MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(msg.MapID);
                if (mg != null)
                {
                    for (int i = 0; i < msg.GroundData.Length; ++i)
                    {
                        GroundInfoChanged data = msg.GroundData[i];
                        mg.GrassMgr.CellSvrGroundChange(data.X, data.Z, (Winter.EServerGroundType)msg.GroundData[i].GroundType, (Winter.EServerGroundChangeReason)msg.UpdateReason);
                    }
                }
            }
            catch (Exception ex)
            {
                BSLog.GeneralError("[OnGroundUpdated]{0},{1}", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// The refilled water can is identified by player and inventory slot.
        /// </summary>
        private void OnPlayerWaterCanFilled(S2C_RUDP_WaterCan_Filled_NTF msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerWaterCanFilled((PlayerID)msg.PlayerID, msg.Slot);
            });
        }
        /// <summary>
        /// The farm's owner is set first. An entry with BuildingID 0 does not create a house; it
        /// assigns the farm grid the first map ID of its first floor.
        /// </summary>
        private void OnHomeInfoNTF(S2C_RUDP_HomeInfo_NTF msg)
        {
            try
            {
                Winter.FarmManager.instance.OwnerUserID = msg.UserID;

                foreach (var h in msg.HomeHouseInfo)
                {
                    if (h.BuildingID == 0)
                    {
                        MatchGrid mg = MatchGridManager.instance.FindMatchGridOfUsage(EMapType.Farm);
                        mg.MapID = h.FloorList[0].MapIDList[0];
                    }
                    else
                    {
                        // For a real house every floor is enabled before its rooms. RoomList,
                        // MapIDList, WallPaper and GroundPaper are parallel arrays indexed by the
                        // same j. An exception, such as a shorter array, is logged and leaves
                        // later houses unprocessed.
                        var house = Winter.FarmManager.instance.CreateHouse(h.BuildingID, h.BuildingDataID);
                        for (int i = 0; i < h.FloorList.Length; ++i)
                        {
                            SL_FloorInfo fi = h.FloorList[i];
                            house.EnableFloor(fi.FloorIndex);
                            for (int j = 0; j < fi.RoomList.Length; ++j)
                            {
                                house.EnableRoom(fi.FloorIndex, fi.RoomList[j], fi.MapIDList[j], fi.WallPaper[j], fi.GroundPaper[j]);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                BSLog.GeneralError("[OnHomeInfoNTF]{0}, {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The dropped building's unique ID and unpacked position go to the match for the dropping
        /// player.
        /// </summary>
        private void OnDropBuildingRes(S2C_RUDP_DropBuilding_Res msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerDropBuilding((PlayerID)msg.PlayerID, msg.UniqueID, ProtoUtil.UnPackVector3(msg.Position));
            });
        }

        private void OnChangeBuildingMapNTF(SL_HomeMapInfo msg)
        {
        }
        /// <summary>
        /// Moves the player to the map ID in the message, inside a started match.
        /// </summary>
        private void OnPlayerMapChange(S2C_RUDP_MapChange_Res msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerMapChange((PlayerID)msg.PlayerID, msg.MapID);
            });
        }
        /// <summary>
        /// Only animal unique IDs are accepted. Any other type, or an animal that cannot be found,
        /// logs an error and changes nothing.
        /// </summary>
        private void OnSetNickName(S2C_RUDP_SetNickName msg)
        {
            Winter.EGlobalUniqueIDType type = Winter.SaveLoadManager.GetGlobalUniqueIDType(msg.UniqueID);
            if(type == Winter.EGlobalUniqueIDType.Animal)
            {
                Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.UniqueID);
                if (animal == null)
                {
                    BSLog.GeneralError("[OnSetNickName]can't find animal {0}", msg.UniqueID);
                    return;
                }
                animal.SetNickName(msg.NickName, false);
            }
            else
            {
                BSLog.GeneralError("Invalid global unique id in SetNickName message, id: {0}, NickName: {1}", msg.UniqueID, msg.NickName);
            }
        }

        /// <summary>
        /// Starts output on the animal found by unique ID, or logs an error if it is missing.
        /// </summary>
        private void OnAnimalOutputStart(S2C_RUDP_Animal_OutputStart msg)
        {
            Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.AnimalUniqueID);
            if (animal == null)
            {
                BSLog.GeneralError("S2C_RUDP_Animal_OutputStart animal not found:", msg.AnimalUniqueID);
                return;
            }
            animal.StartOutput();
        }
        /// <summary>
        /// Ends output on the animal, with the same lookup and error handling as the start handler.
        /// </summary>
        private void OnAnimalOutputEnd(S2C_RUDP_Animal_OutputEnd msg)
        {
            Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.AnimalUniqueID);
            if (animal == null)
            {
                BSLog.GeneralError("S2C_RUDP_Animal_OutputStart animal not found:", msg.AnimalUniqueID);
                return;
            }
            animal.EndOutput();
        }
        /// <summary>
        /// The impression arrives packed and is unpacked with ProtoUtil before it is applied.
        /// </summary>
        private void OnAnimalImpressionChanged(S2C_RUDP_Animal_Impression_NTF msg)
        {
            Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.UniqueID);
            if (animal == null)
            {
                BSLog.GeneralError("S2C_RUDP_Animal_Impression_NTF animal not found:", msg.UniqueID);
                return;
            }
            animal.SetImpression(ProtoUtil.UnPackFloat(msg.Impression));
        }

        /// <summary>
        /// Sends the animal to the food container named in the message.
        /// </summary>
        private void OnAnimalEat(S2C_RUDP_Animal_Eat msg)
        {
            Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.AnimalUniqueID);
            if (animal == null)
            {
                BSLog.GeneralError("S2C_RUDP_Animal_Eat animal not found:", msg.AnimalUniqueID);
                return;
            }
            animal.GoEat(msg.FoodContainerID);
        }
       
        /// <summary>
        /// The whole skills message is forwarded to the match.
        /// </summary>
        private void OnPlayerSkillChange(S2C_RUDP_UpdateSkills msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnPlayerSkillChange(msg);
            });
        }
        /// <summary>
        /// Storage box contents go to SaveLoadManager with no grid lookup.
        /// </summary>
        private void OnSL_StorageBox(SL_StorageBox msg)
        {
            Winter.SaveLoadManager.instance.FillStorageBox(msg);
        }

        /// <summary>
        /// No match gate and no null check on the sync module, here and in OnPlayerShowFace.
        /// </summary>
        private void OnPlayerShowDance(S2C_RUDP_PlayerShow_Dance msg)
        {
            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //player dance.
            player.SyncPlayerShowDance(msg);
        }
        private void OnPlayerShowFace(S2C_RUDP_PlayerShow_Face msg)
        {
            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID(msg.PlayerID);  //player sets face state.
            player.SyncPlayerShowFace(msg);
        }
        /// <summary>
        /// The sync module belongs to the local player, whose ID is cast to byte; the message
        /// supplies only the slot.
        /// </summary>
        private void OnPlayerInventoryCurrentSlot(C2S_RUDP_Inventory_Current_Slot msg)
        {
            IPlayerNetworkSyncModule player = Match.GetSyncModuleFromID((byte)GameFacade.CurrentLocalPlayer().PlayerID);
            player.SyncInventoryCurrentSlot(msg.Slot);
        }
        /// <summary>
        /// Server talk is forwarded to the match with the speaker's player ID.
        /// </summary>
        private void OnGSTalk(S2C_RUDP_GSTalk msg)
        {
            CheckMatchAndCall((Match match) =>
            {
                match.OnGSTalk((PlayerID)msg.PlayerID, msg.Content);
            });
        }
        /// <summary>
        /// The message contents are not read; the pending tutorial is always set to Tutorial_0.
        /// </summary>
        private void OnStartTutorial(S2C_RUDP_Start_Tutorial_NTF msg)
        {
            Winter.FarmManager.instance.PendingTutorialType = Winter.ETutorialType.Tutorial_0;
        }

        /// <summary>
        /// The pickup and the box with content must both exist. The pickup is attached to the slot
        /// of the current stage's holder, and only then is the stage tick restarted.
        /// </summary>
        private void OnPickupAttachInteract(S2C_RUDP_Pickup_Attach msg)
        {
            Winter.PickupEntity pickup = Winter.PickupEntity.GetPickup(msg.PickupID);
            if(pickup == null)
            {
                BSLog.GeneralError("[OnPickupAttachInteract]pickup is null!");
                return;
            }
            BoxElement box = MatchGridManager.instance.GetBoxElement(msg.InteractID);
            if (box == null || box.Content == null)
            {
                BSLog.GeneralError("[OnPickupAttachInteract]box or content is null!");
                return;
            }
            box.Content.CurrentStage.AttachPickupToHolder(msg.Slot, pickup, true);
            box.Content.RestartTickAfterTreeGrowTreasure();
        }

        /// <summary>
        /// The attached pickup is dropped from the slot with the dropping player, throw angle and
        /// auto-gather flag.
        /// </summary>
        private void OnPickupDeattachInteract(S2C_RUDP_Pickup_Deattach msg)
        {
            BoxElement box = MatchGridManager.instance.GetBoxElement(msg.InteractID);
            if (box == null || box.Content == null)
            {
                BSLog.GeneralError("[OnPickupAttachInteract]box or content is null!");
                return;
            }

            Player player = GameFacade.CurrentMatch().GetPlayer((PlayerID)msg.PlayerID);

            box.Content.CurrentStage.DropAttachedPickup(msg.Slot, player, msg.Angle,msg.AutoGather);
        }

        /// <summary>
        /// Forwarded to FarmManager's local room enable with building, floor, room and map IDs.
        /// </summary>
        private void OnEnableHouseRoom(S2C_RUDP_Enable_HouseRoom_Res msg)
        {
            Winter.FarmManager.instance.EnableHouseRoom_Local(msg.BuildingID, msg.FloorIndex, msg.RoomIndex, msg.RoomMapID);
        }
        /// <summary>
        /// The house is found by the room's map ID. An unknown room is ignored without logging.
        /// </summary>
        private void OnChangeHouseRoomWallPaper(S2C_RUDP_Change_WallPaper_NTF msg)
        {
            Winter.House house = Winter.FarmManager.instance.GetHouseByRoomMapID(msg.RoomMapID);
            if(house == null)
            {
                return;
            }
            house.ChangeRoomWallPaper(msg.RoomMapID, msg.ItemDataID);
        }
        /// <summary>
        /// Every task ID in the message is set on the local player, in array order.
        /// </summary>
        private void OnTaskUnlocked(S2C_RUDP_TASK_NTF msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            for (int i = 0; i < msg.TaskIDs.Length; ++i)
            {
                player.SetGameTask(msg.TaskIDs[i]);
            }
        }

        /// <summary>
        /// The same payload type as OnUnlockChem. Here the ID is treated as an item to unlock.
        /// </summary>
        private void OnUnlockItem(S2C_RUDP_UNLOCK_ID msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.UnlockItem(msg.UnlockID);
        }
        /// <summary>
        /// Here the same ID type unlocks a chemical reaction instead.
        /// </summary>
        private void OnUnlockChem(S2C_RUDP_UNLOCK_ID msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.UnlockChemReaction(msg.UnlockID);
        }

        /// <summary>
        /// The finished task is removed by its index, not by a task ID.
        /// </summary>
        private void OnFinishDailyTask(S2C_RUDP_DAILY_TASK_NTF msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.RemoveDailyTask(msg.DailyTaskIndex);
        }
        /// <summary>
        /// Adds a daily task at index Idx with two requirement entries (ID, count, level) and its
        /// gold and experience rewards.
        /// </summary>
        private void OnAddDailyTask(SL_SingleDailyTask msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.AddDailyTask(msg.Idx, 
                msg.P1ID, msg.P1Count, msg.P1Level, 
                msg.P2ID, msg.P2Count, msg.P2Level, 
                msg.RewardGold, msg.RewardExp);
        }
        /// <summary>
        /// Sets the local player's number of force-refresh tokens for daily tasks.
        /// </summary>
        private void OnDailyTaskRefreshCountChanged(S2C_RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF msg)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.SetDailyTaskForceRefreshTokenCount(msg.Count);
        }

        /// <summary>
        /// Reaction progress for a work station, with timing and pending and finished counts, goes
        /// to ChemReactionManager.
        /// </summary>
        private void OnChemReactionUpdate(SL_ActiveChemReaction msg)
        {
            Winter.ChemReactionManager.Instance.ReactionUpdateNotify(
                msg.WorkStationID,
                msg.ChemReactionID,
                msg.StartTime,msg.FinishTime,
                msg.PendingCount,msg.FinishedCount);
        }

        /// <summary>
        /// Both the pickup and the grid must exist, and each failure logs its own error. The packed
        /// position is unpacked before the pickup is placed.
        /// </summary>
        private void OnPickupLanded(S2C_RUDP_Pickup_Landed_NTF msg)
        {
            Winter.PickupEntity pickup = Winter.PickupEntity.GetPickup(msg.UniqueID);
            if (pickup == null)
            {
                BSLog.GeneralError("[OnPickupLanded]can't find the pickup!");
                return;
            }

            MatchGrid mg = MatchGridManager.instance.FindMatchGridByMapID(msg.MapID);
            if (mg == null)
            {
                BSLog.GeneralError("[OnPickupLanded]can't find the matchgrid!");
                return;
            }

            var position = ProtoUtil.UnPackVector3(msg.Position);
            pickup.PlaceOnGround(position, mg, false);
        }

        /// <summary>
        /// Assigns the host player for each listed animal. An unknown animal returns from the whole
        /// method, so entries after it in the list are not applied.
        /// </summary>
        private void OnAIHostUpdate(S2C_RUDP_AI_Host_List_NTF msg)
        {
            for(int i=0;i< msg.HostInfoList.Length;i++)
            {
                AI_Host_Info info = msg.HostInfoList[i];
                Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(info.AI_UniqueID);
                if(animal == null)
                {
                    BSLog.GeneralError("[OnAIHostUpdate]can't find animal {0}", info.AI_UniqueID);
                    return;
                }
                animal.SetHostID((PlayerID)info.PlayerID);
            }
        }

        /// <summary>
        /// Applied only to animals that are not locally hosted. A locally hosted animal logs an
        /// error and is not moved.
        /// </summary>
        private void OnAIMoveTo(S2C_RUDP_AI_Move_INFO msg)
        {
            Winter.Animal animal = Winter.BarnManager.instance.GetAnimal(msg.AI_UniqueID);
            if (animal == null)
            {
                BSLog.GeneralError("[OnAIMoveTo]can't find animal {0}", msg.AI_UniqueID);
                return;
            }
            if (animal.IsLocalHosted)
            {
                BSLog.GeneralError("[OnAIMoveTo]animal is not local hosted {0}", msg.AI_UniqueID);
                return;
            }
            var target = ProtoUtil.UnPackVector3(msg.Target);
            animal.MoveTo(target);
        }

        /// <summary>
        /// A StartTime of 0 means the stall is cleared: the local owner flag is reset and the grid
        /// deletes that owner's shop info. Any other value loads the shop into the grid and raises
        /// RECEIVED_SHOP_INFO. Exceptions are logged and swallowed.
        /// </summary>
        private void OnMarketShopSingle(SL_Shop msg)
        {
            try
            {
                var be = MatchGridManager.instance.GetBoxElement(msg.UniqueID);
                if (be == null)
                {
                    return;
                }

                Player p = GameFacade.CurrentLocalPlayer();

                if (msg.ShopOwnerID == p.UserID)
                {
                    if (msg.StartTime == 0)
                    {
                        p.IsStallOwner = false;
                    }
                    else if (!p.IsStallOwner)
                    {
                        p.IsStallOwner = true;
                        if (Winter.FarmManager.instance.IsInBigMarket())
                        {
                            Winter.FurnitureHolder holder = be as Winter.FurnitureHolder;
                            UnityEngine.Vector3 pos;
                            UnityEngine.Quaternion rot;
                            // The stall owner's position and rotation come from the
                            // FurnitureHolder; the teleport happens only when GetStallOwnerPos
                            // succeeds.
                            if (holder.GetStallOwnerPos(out pos, out rot))
                            {
                                p.TeleportTo(pos, rot);
                            }
                        }
                    }
                }

                if (msg.StartTime == 0)
                {
                    MatchGrid mg = be.GetMatchGrid();
                    mg.DeleteShopInfo(msg.ShopOwnerID);
                }
                else
                {
                    MatchGrid mg = be.GetMatchGrid();
                    Winter.SaveLoadManager.instance.LoadShop(mg, msg);
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.RECEIVED_SHOP_INFO, msg.UniqueID, msg.ShopOwnerID);
                }
            }
            catch (Exception ex)
            {
                BSLog.GeneralError("[OnMarketShopSingle]{0},{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Passes the box unique ID and open flag to MarketManager.
        /// </summary>
        private void OnMarketShopOpen(S2C_RUDP_Shop_Open_NTF msg)
        {
            Winter.MarketManager.instance.SyncShopOpen(msg.BoxUniqueID, msg.IsOpen);
        }

        /// <summary>
        /// The message contents are not read; a fixed localized text is sent as a craft-failure
        /// event.
        /// </summary>
        private void OnPlayerInventoryFullNTF(S2C_RUDP_Player_Inventory_Full_NTF msg)
        {
            string message = LocManager.instance.DoLoc("WTXT_CHEM_REACTION_FAIL_INVENTORY_FULL");
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.RECEIVED_CRAFT_FAIL_INFO, message);
        }

        /// <summary>
        /// Stores the new default item for seed charging on the local player.
        /// </summary>
        private void OnPlayerSeedChargeDefChanged(S2C_RUDP_Seed_Charge_DefItem_Change_NTF msg)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            p.SeedChargeDefItemID = msg.DefItem;
        }

    }
}
