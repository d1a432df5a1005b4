/*
 * Builds and runs the in-game HUD: it opens the common HUD panels and joysticks, and opens or
 * closes feature panels in answer to game events. RegisterGameEventHandler subscribes each handler
 * to the current game event dispatcher, and OnDestory unsubscribes the same list, so the two lists
 * must be edited together. Most feature panels are toggles: a handler checks whether its
 * controller field is null, then opens the panel under "UIHudPanelDynamic" or closes it. Many
 * handlers also flip a shared full-screen backdrop through ToggleFullScreenBG, which hides or
 * re-enables the other HUD parts. Player events keep per-player info panels in two dictionaries
 * keyed by PlayerID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using Winter;
using SolneZa;

namespace COW
{
    /// <summary>
    /// 游戏场景
    /// </summary>
    internal class UIInGameScene : UICOWBaseScene
    {
        #region Life Cycle
        /// <summary>
        /// Two map display states. The scene only stores the value through MapState and does not
        /// read it back itself.
        /// </summary>
        public enum EMapStateType
        {
            MiniMap = 0,
            BigMap = 1
        }

        /// <summary>
        /// Info panel for each non-local player, keyed by PlayerID. AddPlayer adds at most one
        /// entry per ID and OnRemovePlayer closes and removes it.
        /// </summary>
        private Dictionary<PlayerID, UIHudOtherPlayerInfoController> m_otherPlayerInfos = new Dictionary<PlayerID, UIHudOtherPlayerInfoController>();
        /// <summary>
        /// Off-screen indicator for each teammate who is not the local player. It is kept in step
        /// with m_otherPlayerInfos by AddPlayer and OnRemovePlayer.
        /// </summary>
        private Dictionary<PlayerID, UIHudOutofScreenController> m_dictOutOfScreenInfos = new Dictionary<PlayerID, UIHudOutofScreenController>();

        /// <summary>
        /// Each controller field holds the panel that is open now. The toggle handlers below choose
        /// between opening and closing by testing the field against null.
        /// </summary>
        private UIHudCaveElevatorController m_CaveElevatorController;
        private UIHudTaskBoardController m_TaskBoardController;
        private UIHudChemReactionController m_ChemreactionController;
        private UIHudFullInventoryController m_fullInventoryController;
        private UIHudFullItemInfoController m_fullItemInfoController;
        private UIHudStorageBoxController m_storageBoxController;
        private UIHudShopController m_shopController;
        private UIHudStallController m_marketBoothController;
        private UIHud3DCharacterController m_3dCharacterController;
        private UIHudFullScreenBGController m_fullScreenBGController;
        private UIHudTipManagerController m_tipManagerController;
        /// <summary>
        /// The single popup that is open now. ShowPopupMessage closes it before opening the next
        /// one, so only one popup shows at a time.
        /// </summary>
        private UIHudPopupController m_LastPopupController;
        private UIHudTransferStationController m_transferStationController;
        private UIHudFriendController m_friendController;
        /// <summary>
        /// Set when the local player is added. OnEntityHidden reads it to hide or show the local
        /// player's info panel.
        /// </summary>
        private UIHudLocalPlayerInfoController m_LocalPlayerInfo;
        /// <summary>
        /// Assigned only inside OpenHud's match-start callback, and only when a right axis type is
        /// configured, so it can stay null for the whole match.
        /// </summary>
        private UIHudAimJoystickController m_AimController;
        private UIHudNamedPetController m_namedPetController;
        private UIHudNavigationController m_navigationController;
        private UIHudStoryTellingController m_storyTellingController;
        private UIHudAnnouncementController m_announcementController;
        private UIHudAchievementController m_achievementController;
        private UIHudRankinglistController m_rankinglistController;

        /// <summary>
        /// Starts on the minimal map state.
        /// </summary>
        private EMapStateType m_MapState = EMapStateType.MiniMap;

        public EMapStateType MapState
        {
            get { return m_MapState; }
            set { m_MapState = value; }
        }

        #endregion

        #region publicFunc
        /// <summary>
        /// Subscribes every scene handler to the current game event dispatcher. OnDestory removes
        /// the same event and handler pairs; a pair added here but not removed there would stay
        /// registered to a destroyed scene.
        /// </summary>
        public void RegisterGameEventHandler()
        {
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.PLAYER_ADD,
                new EventDispatcher.EventHandler(OnAddPlayer));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.PLAYER_DEL,
                new EventDispatcher.EventHandler(OnRemovePlayer));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleViewStyle,
                new EventDispatcher.EventHandler(OnToggleViewStyle));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
               (uint)EventID.ToggleTiltShift,
                new EventDispatcher.EventHandler(OnToggleTiltShift));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleFullInventory,
                new EventDispatcher.EventHandler(OnToggleFullInventory));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                    (uint)EventID.ToggleMinInventory,
                    new EventDispatcher.EventHandler(OnToggleMiniInventory));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleCharacterInfo,
                new EventDispatcher.EventHandler(OnToggleCharacterInfo));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleChemicalReaction,
                new EventDispatcher.EventHandler(OnToggleChemreaction));
            // The "show" event goes to the same toggle handler as the "toggle" event. It therefore
            // also closes the panel if the panel is already open.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ShowChemicalReaction,
                new EventDispatcher.EventHandler(OnToggleChemreaction));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
              (uint)EventID.ToggleStorageBox,
                  new EventDispatcher.EventHandler(OnToggleStorageBox));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleShop,
                    new EventDispatcher.EventHandler(OnToggleShop));
            // 摊位
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleStall,
                    new EventDispatcher.EventHandler(OnToggleMarketBooth));
            //任务板
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleTaskBoard,
                    new EventDispatcher.EventHandler(OnToggleTaskBoard));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.TOGGLE_NAMEDPET,
                    new EventDispatcher.EventHandler(OnToggleNamedPet));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
               (uint)EventID.ToggleCaveElevator,
                    new EventDispatcher.EventHandler(OnToggleCaveElevator));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
               (uint)EventID.ToggleTransferStation,
                    new EventDispatcher.EventHandler(OnToggleTransferStation));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
              (uint)EventID.ToggleFriend,
                  new EventDispatcher.EventHandler(OnToggleFriendHud));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.INGAME_TUTORIAL_GetRespond,
                    new EventDispatcher.EventHandler(OnTutrialUIJobDone));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.INGAME_TUTORIAL_SetUIOperation,
                    new EventDispatcher.EventHandler(OnTutorialUIJobStart));

            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ANNOUNCEMENT_FETCHED,
                    new EventDispatcher.EventHandler(OnAnnouncementReceived));

            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.UI_CLOSE_ANNOUNCEMENT,
                    new EventDispatcher.EventHandler(OnCloseAnnouncement));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
                (uint)EventID.ToggleRankinglist,
                    new EventDispatcher.EventHandler(OnToggleRankinglist));
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(
               (uint)EventID.ToggleAchievement,
                   new EventDispatcher.EventHandler(OnToggleAchievement));
        }

        /// <summary>
        /// Single scale applied to every panel this scene opens. It returns unit scale, so the
        /// localScale assignments below keep panels at scale 1 until this changes.
        /// </summary>
        private Vector3 GetUIScale()
        {
            return Vector3.one;
        }

        /// <summary>
        /// Sets up the HUD in a fixed order. First the optional hiding of all UI, then the old
        /// controller records are cleared and the in-game group is set as the one being opened.
        /// Next come the always-on panels and the left input area. The joysticks are deferred until
        /// the match starts, and last the group is activated.
        /// </summary>
        public virtual void OpenHud()
        {
            // When the global hide flag is set, the whole UI root is made transparent instead of
            // skipping panel creation, so the panels still exist and receive events.
            if (GameConfig.HideAllUIs)
            {
                var uiRootPanel = UIBaseScene.SceneUIRoot.GetComponent<UIPanel>();
                if (uiRootPanel == null)
                {
                    Debug.LogError("null uiRootPanel");
                }
                else
                {
                    uiRootPanel.alpha = 0.0f;
                }
            }
            // Both panels are looked up by name under the scene UI root. Static HUD pieces go
            // under "UIHudPanel" and everything opened or closed at runtime goes under
            // "UIHudPanelDynamic".
            Transform uiHudPanel = UIBaseScene.SceneUIRoot.Find("UIHudPanel");
            Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
            Vector3 uiScale = GetUIScale();
            /*
             *  UI that belongs to the beginning of the core UIGroups.
             *  
             */
            //清除记录
            TSingleton<UIManager>.instance.UnregisterAllControllers();
            // Set before any OpenUI call so that the panels opened below belong to the in-game
            // normal group.
            TSingleton<UIManager>.instance.CurrentOpeningUIGroup = EUIGroup.UIGroup_InGameNormal;
            // common UIs
            OpenUI<UIHudDropController>(uiHudPanel, new Vector3(-33, -30, 0), EUIAnchor.Top);
            OpenUI<UIHudSideButtonGroupController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
            OpenUI<UIHudTargetArrowController>(uiHudPanelDynamic);
            // The same local is reused for both panels only to set their scale. Neither reference
            // is stored.
            UIBaseController controller = OpenUI<UIHudInventoryController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
            controller.transform.localScale = uiScale;
            controller = OpenUI<UIHudCountDownController>(uiHudPanelDynamic);
            controller.transform.localScale = uiScale;

            // Kept in a field, unlike the other common panels opened here.
            m_tipManagerController = OpenUI<UIHudTipManagerController>(
                uiHudPanelDynamic, Vector3.zero, EUIAnchor.BottomLeft);

            // Position and size of the left input area as fractions of the screen. On a 1920x1080
            // screen the centre is (0.12*1920, 0.27*1080) = (230.4, 291.6) pixels and the zone is
            // (192, 291.6) pixels.
            Vector2 LeftPostion = new Vector2(0.12f, 0.27f);
            Vector2 LeftZone = new Vector2(0.1f, 0.27f);
            Vector2 leftScreenPosition = new Vector2(LeftPostion.x * Screen.width, LeftPostion.y * Screen.height);
            Vector2 leftScreenZone = new Vector2(LeftZone.x * Screen.width, LeftZone.y * Screen.height);
            // Registers the fixed-position left axis area in screen pixels for the box input
            // button type. It is computed from Screen.width and Screen.height at the time OpenHud
            // runs.
            UserControlHandler.AddFixedPositionAxisArea(UserControlAxisData.EAxisDataType.Left, 0, leftScreenPosition, leftScreenZone, EInputButtonType.Box);
            // The joysticks are created only once the match starts. AddSkillButtons later looks up
            // the moving joystick this callback opens.
            GameFacade.CurrentMatch().RegisterMatchStartCallback(() =>
            {

                Vector3 pos = new Vector3(128.0f, 130.0f, 0);
                UIHudMovingJoystickController moveJoySticker = OpenUI<UIHudMovingJoystickController>(uiHudPanelDynamic, pos, EUIAnchor.BottomLeft);
                moveJoySticker.transform.localScale = uiScale;
                //默认开启的摇杆摆放位置
                moveJoySticker.SetOption(false, false);

                // The aim joystick is opened only when a right axis type is configured. Otherwise
                // m_AimController stays null.
                if (UserControlConfigs.RightAxixType != EAxisPositionType.None)
                {
                    pos = new Vector3(-75.0f, 75.0f, 0);

                    // 开炮摇杆
                    m_AimController = OpenUI<UIHudAimJoystickController>(
                    uiHudPanelDynamic, pos, EUIAnchor.BottomRight);

                    //开炮摇杆摆放位置
                    m_AimController.SetOption(false, true);
                }

            });

            // Activates the group whose panels were opened above, then sets the opening group to
            // the same value again.
            TSingleton<UIManager>.instance.SetActiveGroup(EUIGroup.UIGroup_InGameNormal, true);
            TSingleton<UIManager>.instance.CurrentOpeningUIGroup = EUIGroup.UIGroup_InGameNormal;
        }

        /// <summary>
        /// Clears the per-player dictionaries, then unregisters each handler that
        /// RegisterGameEventHandler added.
        /// </summary>
        protected override void OnDestory()
        {
            base.OnDestory();
            // Only the dictionary entries are dropped here; no CloseUI call is made for those
            // controllers.
            m_otherPlayerInfos.Clear();
            m_dictOutOfScreenInfos.Clear();
            // A new delegate built over the same method and target compares equal in C#, which
            // lets these unregister calls match the delegates added at registration.
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.PLAYER_ADD,
                new EventDispatcher.EventHandler(OnAddPlayer));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.PLAYER_DEL,
                new EventDispatcher.EventHandler(OnRemovePlayer));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleViewStyle,
                new EventDispatcher.EventHandler(OnToggleViewStyle));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleTiltShift,
                new EventDispatcher.EventHandler(OnToggleTiltShift));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleFullInventory,
                new EventDispatcher.EventHandler(OnToggleFullInventory));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleMinInventory,
                new EventDispatcher.EventHandler(OnToggleMiniInventory));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleCharacterInfo,
                new EventDispatcher.EventHandler(OnToggleCharacterInfo));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleChemicalReaction,
                new EventDispatcher.EventHandler(OnToggleChemreaction));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ShowChemicalReaction,
                new EventDispatcher.EventHandler(OnToggleChemreaction));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleStorageBox,
                new EventDispatcher.EventHandler(OnToggleStorageBox));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleShop,
                new EventDispatcher.EventHandler(OnToggleShop));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleStall,
                new EventDispatcher.EventHandler(OnToggleMarketBooth));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleTaskBoard,
                new EventDispatcher.EventHandler(OnToggleTaskBoard));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.TOGGLE_NAMEDPET,
                new EventDispatcher.EventHandler(OnToggleNamedPet));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleCaveElevator,
                new EventDispatcher.EventHandler(OnToggleCaveElevator));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleTransferStation,
                new EventDispatcher.EventHandler(OnToggleTransferStation));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleFriend,
                new EventDispatcher.EventHandler(OnToggleFriendHud));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.INGAME_TUTORIAL_GetRespond,
                new EventDispatcher.EventHandler(OnTutrialUIJobDone));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.INGAME_TUTORIAL_SetUIOperation,
                new EventDispatcher.EventHandler(OnTutorialUIJobStart));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ANNOUNCEMENT_FETCHED,
                new EventDispatcher.EventHandler(OnAnnouncementReceived));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.UI_CLOSE_ANNOUNCEMENT,
                new EventDispatcher.EventHandler(OnCloseAnnouncement));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleRankinglist,
                new EventDispatcher.EventHandler(OnToggleRankinglist));
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(
                (uint)EventID.ToggleAchievement,
                new EventDispatcher.EventHandler(OnToggleAchievement));
        }

        /// <summary>
        /// The scene's UI root is the scene object named "UIRootMatch". If none exists,
        /// GameObject.Find returns null and reading .transform throws a NullReferenceException.
        /// </summary>
        protected override Transform FindUIRoot()
        {
            return GameObject.Find("UIRootMatch").transform;
        }
        #endregion

        /// <summary>
        /// Replaces any popup already showing with a new one that carries the given message. The
        /// popup is parented to the UI root itself rather than to a HUD panel.
        /// </summary>
        public void ShowPopupMessage(string message)
        {
            if (m_LastPopupController != null)
            {
                CloseUI(m_LastPopupController);
            }

            m_LastPopupController = OpenUI<UIHudPopupController>(UIBaseScene.SceneUIRoot);
            m_LastPopupController.SetMessage(message);
        }

        /// <summary>
        /// Closes the current popup if there is one. The field itself is not reset here.
        /// </summary>
        public void ClosePopup()
        {
            if (m_LastPopupController != null)
            {
                CloseUI(m_LastPopupController);
            }
        }


        #region PlayerShow
        /// <summary>
        /// PLAYER_ADD handler. data[0] must be the PlayerID; the player is looked up in the current
        /// match, and AddPlayer builds its HUD before any stall or visit handling runs.
        /// </summary>
        void OnAddPlayer(params object[] data)
        {
            PlayerID playerID = (PlayerID)data[0];
            Player player = GameFacade.CurrentMatch().GetPlayer(playerID);
            AddPlayer(player);
            // The rest applies only to a player hosted on this machine.
            if (player.IsLocalHosted)
            {
                var roomOwnerShopInfo = MarketManager.instance.GetShopInfoByUserID(player.UserID);
                // A shop registered to this player's user ID marks the player as a stall owner.
                if (roomOwnerShopInfo != null && roomOwnerShopInfo != null)
                {
                    player.IsStallOwner = true;
                    // 只有在大市场的时候需要传送
                    if (FarmManager.instance.IsInBigMarket())
                    {
                        // In the big market, the owner's stall box is found by the global ID
                        // stored in the shop info. Its position is sent with a ToggleStall event,
                        // which goes to OnToggleMarketBooth, where data[1] is read as the
                        // position.
                        var box = MatchGridManager.instance.GetBoxElement(roomOwnerShopInfo.BoxGlobalUniqueID);
                        Vector3 pos = box.Position;
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleStall, null, pos);
                        // 如果之前是摊主下次登录是需要传送到自己摊位
                        var holder = box as FurnitureHolder;
                        Vector3 stallOwnerPos;
                        Quaternion stallOwnerRotation;
                        // Teleports only when the holder reports a stall owner pose. If
                        // GetStallOwnerPos returns false, the player stays where it spawned.
                        if (holder.GetStallOwnerPos(out stallOwnerPos, out stallOwnerRotation))
                        {
                            player.TeleportTo(stallOwnerPos, stallOwnerRotation);
                        }
                    }
                }
                // When the player is not exploring, not in the big market and does not own the
                // current farm, a visit message is left through the market manager.
                if (!ExploreManager.instance.IsExploring() 
                    && !FarmManager.instance.IsInBigMarket()
                    && !FarmManager.instance.IsFarmOwner(player))
                {
                    MarketManager.instance.LeaveVisitMessage();
                }
            }
            
        }

        /// <summary>
        /// Opens the HUD for one player. The local player gets the local info panel and deferred
        /// skill setup. Any other player gets an info panel, created once per PlayerID, and a
        /// teammate also gets an off-screen indicator.
        /// </summary>
        protected void AddPlayer(Player player)
        {
            Transform uiHudPanel = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");

            PlayerID playerID = player.PlayerID;

            UIBaseController newPlayerInfoController = null;
            // The local player is checked first, so it never enters m_otherPlayerInfos or
            // m_dictOutOfScreenInfos.
            if (player.IsLocalPlayer())
            {
                m_LocalPlayerInfo = OpenUI<UIHudLocalPlayerInfoController>(uiHudPanel);
                m_LocalPlayerInfo.BindPlayer(playerID);

                // Skill and axis setup waits for match start because it reads the moving joystick,
                // which OpenHud also creates only at match start.
                GameFacade.CurrentMatch().RegisterMatchStartCallback(() =>
                {
                    AddSkillButtons(player, uiHudPanel);
                });
                newPlayerInfoController = m_LocalPlayerInfo;
            }
            else
            {
                // A repeated PLAYER_ADD for an ID that already has a panel opens nothing new and
                // leaves newPlayerInfoController null, so the scale step below is skipped.
                if (!m_otherPlayerInfos.ContainsKey(playerID))
                {
                    UIHudOtherPlayerInfoController newOtherPlayerController =
                        OpenUI<UIHudOtherPlayerInfoController>(uiHudPanel);
                    newOtherPlayerController.BindPlayer(playerID);
                    m_otherPlayerInfos.Add(playerID, newOtherPlayerController);
                    newPlayerInfoController = newOtherPlayerController;
                }

                // 队友的屏幕外指示
                if (player.IsLocalTeam())
                {
                    // Teammates get an off-screen indicator as well. Like the info panel, it is
                    // created at most once per PlayerID.
                    if (!m_dictOutOfScreenInfos.ContainsKey(playerID))
                    {
                        UIHudOutofScreenController newOutOfScreenController =
                            OpenUI<UIHudOutofScreenController>(uiHudPanel);
                        newOutOfScreenController.BindPlayer(playerID);
                        m_dictOutOfScreenInfos.Add(playerID, newOutOfScreenController);
                    }
                }
            }

            //设置玩家信息缩放
            if (newPlayerInfoController != null)
            {
                // Applied only to a panel created by this call.
                newPlayerInfoController.transform.localScale = GetUIScale();
            }
        }

        /// <summary>
        /// Tunes the local player's input axes from the HUD layout. It needs a camera under the UI
        /// root and returns early, logging an error, when there is none.
        /// </summary>
        void AddSkillButtons(Player player, Transform uiHudPanel)
        {
            Camera uiCamera = UIBaseScene.SceneUIRoot.GetComponentInChildren<Camera>();
            if (uiCamera == null)
            {
                Debug.LogError("null uiCamera");
                return;
            }

            // Screen offsets for two axis positions, written as (x, y, 0, 1).
            Vector4[] AxisPosOffset = new Vector4[]
                                      {
                                      new Vector4(-207.0f, 187.0f, 0, 1) 
                                      ,new Vector4(-112.0f, 112.0f+36.0f, 0, 1) //36.0为右边摇杆的向上偏移量
                                      };

            SolneZa.UserControlHandler userControl = player.GetUserControlHandler();

            // Reads the on-screen origin and radius of the moving joystick opened in OpenHud's
            // match-start callback.
            UIHudMovingJoystickController movingJoystickUI = GetUIController<UIHudMovingJoystickController>();
            Vector3 origin;
            float radius;
            movingJoystickUI.GetScreenPos(out origin, out radius);

            float axisMarginScale = 1.2f;
            SolneZa.UserControlAxisData axisLeftData = userControl.GetAxisData((int)ControlAxis.Axis_Move);
            // The move axis margin is the joystick radius scaled by 1.2 and rounded up. A radius
            // of 100 gives 120, and a radius of 101 gives ceil(121.2) = 122.
            axisLeftData.ScreenMargin = Mathf.CeilToInt(radius * axisMarginScale);

            SolneZa.UserControlAxisData axisRightData = userControl.GetAxisData((int)ECustomAxisType.BtnRight);
            axisRightData.MoveType = SolneZa.UserControlConfigs.RightAxisMoveType;
            // The aim radius is 180 times the aim joystick's Scale, so a Scale of 1 gives 180. It
            // is stored in the shared config and copied to the right axis.
            SolneZa.UserControlConfigs.AimAxisRadius = 180f * UIHudAimJoystickController.Scale;
            axisRightData.AxisMoveRegionRadius = SolneZa.UserControlConfigs.AimAxisRadius;

            float pixelScale = 1.0f;
            UIRoot uiRoot = UIBaseScene.SceneUIRoot.GetComponent<UIRoot>();
            // Ratio of screen pixels to UI units, left at 1 when there is no UIRoot or its active
            // height is not positive. For example, a 1080-pixel-high screen with an active height
            // of 720 gives 1.5.
            if (uiRoot != null && uiRoot.activeHeight > 0)
            {
                pixelScale = Screen.height * 1.0f / uiRoot.activeHeight;
            }
        }

        /// <summary>
        /// PLAYER_DEL handler, where data[0] is the PlayerID. It closes and removes that player's
        /// info panel and off-screen indicator wherever they exist. An ID with neither entry, such
        /// as the local player, changes nothing.
        /// </summary>
        void OnRemovePlayer(params object[] data)
        {
            PlayerID playerID = (PlayerID)data[0];
            if (m_otherPlayerInfos.ContainsKey(playerID))
            {
                CloseUI(m_otherPlayerInfos[playerID]);
                m_otherPlayerInfos.Remove(playerID);
            }

            if (m_dictOutOfScreenInfos.ContainsKey(playerID))
            {
                CloseUI(m_dictOutOfScreenInfos[playerID]);
                m_dictOutOfScreenInfos.Remove(playerID);
            }
        }

        /// <summary>
        /// player 无法参与游戏（已死亡或者切到固定观察模式）之后显示信息
        /// </summary>
        /// <param name="data"></param>
        void OnEntityHidden(params object[] data)
        {
            // data[0] is a byte entity ID and data[1] is the visibility to apply. IDs above
            // PlayerID.MAXPLAYERID are not players and are ignored.
            byte entityID = (byte)data[0];
            bool visible = (bool)data[1];
            if (entityID <= (byte)PlayerID.MAXPLAYERID)
            {
                PlayerID playerId = (PlayerID)entityID;
                if (m_otherPlayerInfos.ContainsKey(playerId))
                {
                    m_otherPlayerInfos[playerId].gameObject.SetActive(visible);
                }
                else
                {
                    // A player ID without an entry in m_otherPlayerInfos is looked up in the
                    // match, and only the local player's panel is toggled here.
                    Player player = GameFacade.CurrentMatch().GetPlayer(playerId);
                    if (player.IsLocalPlayer())
                    {
                        m_LocalPlayerInfo.gameObject.SetActive(visible);
                    }
                }
            }
        }

        void OnHitOthers(params object[] data)
        {
        }
        #endregion

        #region Chemical Reaction
        private void OnToggleChemreaction(params object[] data)
        {
            // Opens the reaction panel for the box at data[1] using menu type data[0], or closes
            // the panel if it is already open. A null box leaves both the content and the reaction
            // null.
            if (m_ChemreactionController == null)
            {
                EMenuID menuID = (EMenuID)data[0];
                Vector3 pos = (Vector3)data[1];
                BoxElement boxElement = GetBoxElementFromPos(pos);
                var content = (boxElement == null) ? null : boxElement.Content;
                ActiveChemReaction react = (boxElement == null) ? null : Winter.ChemReactionManager.Instance.GetActiveChemReaction(boxElement.GlobalUniqueID);
                // A reaction with at least one finished run is completed for that box instead of
                // opening the panel, and in that case the backdrop is not toggled.
                if (react != null && react.FinishedCount > 0)
                {
                    Winter.ChemReactionManager.Instance.FinishReaction(boxElement.GlobalUniqueID, react.ChemReactionID);
                }
                else
                {
                    // The backdrop is opened before the panel and, in the close branch, toggled
                    // before the panel closes, so it stays paired with the panel.
                    ToggleFullScreenBG();
                    Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                    m_ChemreactionController = OpenUI<UIHudChemReactionController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_ChemreactionController.SetOwnerInteractEntity(content);
                    m_ChemreactionController.setChemReactionUIType(menuID);
                    m_ChemreactionController.transform.localScale = GetUIScale();
                }
            }
            else
            {
                ToggleFullScreenBG();
                CloseUI(m_ChemreactionController);
            }
        }
        #endregion

        #region Rankinglist
        /// <summary>
        /// The backdrop is toggled before either branch, so it opens with the panel and closes with
        /// it.
        /// </summary>
        private void OnToggleRankinglist(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_rankinglistController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_rankinglistController = OpenUI<UIHudRankinglistController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_rankinglistController.transform.localScale = GetUIScale();
                // Requires the backdrop that ToggleFullScreenBG just opened.
                m_fullScreenBGController.changeWindowBg(1000, 3);
            }
            else
            {
                CloseUI(m_rankinglistController);
            }
        }
        #endregion

        #region Task Baord
        /// <summary>
        /// Task board toggle. The backdrop flips first, then the panel opens for the box at data[1]
        /// or closes.
        /// </summary>
        private void OnToggleTaskBoard(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_TaskBoardController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_TaskBoardController = OpenUI<UIHudTaskBoardController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                // data[0] is cast here but never passed on. Only the position in data[1] is used.
                EMenuID menuID = (EMenuID)data[0];
                Vector3 pos = (Vector3)data[1];
                BoxElement boxElement = GetBoxElementFromPos(pos);
                var content = (boxElement == null) ? null : boxElement.Content;
                m_TaskBoardController.SetOwnerInteractEntity(content);
                m_TaskBoardController.transform.localScale = GetUIScale();
            }
            else
            {
                CloseUI(m_TaskBoardController);
            }
        }

        /// <summary>
        /// Maps a world position to the box element of the grid cell under it. It returns null when
        /// no grid holds the position or the grid has no cell there.
        /// </summary>
        private BoxElement GetBoxElementFromPos(Vector3 position)
        {
            MatchGrid matchGrid = MatchGridManager.instance.GetMatchGridByPos(position);
            if (matchGrid == null)
            {
                return null;
            }
            var cell = matchGrid.GetCellByPosition(position);
            if (cell == null)
            {
                return null;
            }
            return cell.boxElement;
        }
        #endregion Task Board

        #region Storage Box
        /// <summary>
        /// Storage box toggle. It first calls the full inventory toggle, and through it the
        /// backdrop, then opens or closes the storage panel.
        /// </summary>
        private void OnToggleStorageBox(params object[] data)
        {
            // { false, false } makes the full inventory toggle skip the item info panel. Its first
            // value is the only one it reads.
            OnToggleFullInventory(new object[] { false, false });
            if (m_storageBoxController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_storageBoxController = OpenUI<UIHudStorageBoxController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_storageBoxController.transform.localScale = GetUIScale();

                // Only a furniture holder box is bound to the panel. Any other box type, or no box
                // at data[1], leaves the panel unbound.
                BoxElement box = GetElementFromPos((Vector3)data[1]);
                if (box != null && box.BoxType == EBoxElementType.FurnitureHolder)
                {
                    var furniture = box as FurnitureHolder;
                    m_storageBoxController.setTargetBoxHolder(furniture);
                }
                m_fullScreenBGController.changeWindowBg(1266, 1);
            }
            else
            {
                CloseUI(m_fullInventoryController);
                CloseUI(m_storageBoxController);
            }

        }
        #endregion
        #region announcement
        /// <summary>
        /// data[0] is the old version and data[1] the new one. The text is shown only when the new
        /// version is more than one above the old: old 3 and new 4 shows nothing, while old 3 and
        /// new 5 shows it.
        /// </summary>
        private void OnAnnouncementReceived(params object[] data)
        {
            int oldVersion = (int)data[0];
            int newVersion = (int)data[1];
            if(newVersion > oldVersion + 1)
            {
                // An announcement panel that is already open is reused, and showText is called on
                // it again.
                if(m_announcementController == null)
                {
                    Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                    m_announcementController = OpenUI<UIHudAnnouncementController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_announcementController.transform.localScale = GetUIScale();
                }
                m_announcementController.showText(oldVersion, newVersion);
            }
        }
        /// <summary>
        /// Handler for the close-announcement event. It does nothing when no announcement panel is
        /// open.
        /// </summary>
        private void OnCloseAnnouncement(params object[] data)
        {
            if (m_announcementController != null)
            {
                CloseUI(m_announcementController);
            }
        }
        #endregion
        #region Tutorial
        /// <summary>
        /// data[0] chooses the tutorial UI operation and data[1] is a text key. Storytelling opens
        /// the storytelling panel without the key, and every other operation opens the navigation
        /// panel showing that key.
        /// </summary>
        private void OnTutorialUIJobStart(params object[] data)
        {
            ETUT_UIOperation operation = (ETUT_UIOperation)data[0];
            string key = (string)data[1];
            Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
            if (operation == ETUT_UIOperation.StoryTelling)
            {
                m_storyTellingController = OpenUI<UIHudStoryTellingController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
            }
            else
            {
                m_navigationController = OpenUI<UIHudNavigationController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_navigationController.transform.localScale = GetUIScale();
                m_navigationController.showText(key);
            }
        }
        /// <summary>
        /// Closes both tutorial panels regardless of which one the start event opened.
        /// </summary>
        private void OnTutrialUIJobDone(params object[] data)
        {

            CloseUI(m_navigationController);
            CloseUI(m_storyTellingController);

        }
        #endregion
        #region Market

        /// <summary>
        /// Same lookup as GetBoxElementFromPos: world position to grid, then to cell, then to that
        /// cell's box element, with null when either step finds nothing.
        /// </summary>
        private BoxElement GetElementFromPos(Vector3 position)
        {
            MatchGrid matchGrid = MatchGridManager.instance.GetMatchGridByPos(position);
            if (matchGrid == null)
            {
                return null;
            }
            var cell = matchGrid.GetCellByPosition(position);
            if (cell == null)
            {
                return null;
            }
            return cell.boxElement;
        }
        /// <summary>
        /// Shop toggle with the backdrop flipped first. Closing also closes the full inventory.
        /// </summary>
        private void OnToggleShop(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_shopController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_shopController = OpenUI<UIHudShopController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_shopController.transform.localScale = GetUIScale();
            }
            else
            {

                CloseUI(m_shopController);
                CloseUI(m_fullInventoryController);
            }

        }

        /// <summary>
        /// 打开摆摊界面-卖家
        /// </summary>
        private void OpenSellerStallUIController(FurnitureHolder furniture, ShopInfo shopInfo)
        {
            // Seller view of a stall. shopInfo may be null when the local user has no shop yet. It
            // always toggles the backdrop, so callers reach it only when no stall panel is open.
            ToggleFullScreenBG();
            Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
            m_marketBoothController = OpenUI<UIHudStallController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
            m_marketBoothController.transform.localScale = GetUIScale();
            m_marketBoothController.InitSellerUI(furniture, shopInfo);
        }

        /// <summary>
        /// Buyer view of another user's stall, with the same backdrop toggling as the seller view.
        /// </summary>
        private void OpenBuyerStallUIContorller(FurnitureHolder furniture)
        {
            ToggleFullScreenBG();
            Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
            m_marketBoothController = OpenUI<UIHudStallController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
            m_marketBoothController.transform.localScale = GetUIScale();
            m_marketBoothController.InitBuyerUI(furniture);
        }

        /// <summary>
        /// Stall toggle, used only in an online game. data[1] is the world position of the stall
        /// box, and anything but a furniture holder there ends the call.
        /// </summary>
        private void OnToggleMarketBooth(params object[] data)
        {
            if (!GameFacade.IsOnlineGame()) return;
            if (m_marketBoothController == null)
            {
                var box = GetElementFromPos((Vector3)data[1]); 
                FurnitureHolder holder = box as FurnitureHolder;
                if(holder == null)
                {
                    return; 
                }
                // No shop on this box: outside the big market only the farm owner may continue,
                // and others see a closed-shop notice. Otherwise the seller view opens with the
                // local user's shop info, which may be null.
                var shopInfo = MarketManager.instance.GetShopInfoByBox(box.GlobalUniqueID);
                if (shopInfo == null)
                {
                    // The condition is evaluated only when the box has no shop.
                    if (!FarmManager.instance.IsInBigMarket() && !FarmManager.instance.IsFarmOwner(GameFacade.CurrentLocalPlayer()))
                    {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_SHOP_IS_CLOSED"));
                        return ;
                    }
                    // 如果是摊主，也是new一个摆摊的窗口
                    shopInfo = MarketManager.instance.GetShopInfoByUserID(GameFacade.LocalPlayerUserID);
                    // Both branches open the seller view. They differ only in passing the found
                    // shop info or null.
                    if(shopInfo != null)
                    {
                        OpenSellerStallUIController(holder, shopInfo);
                    }
                    else 
                    {
                       OpenSellerStallUIController(holder, null);
                    }
                }
                else if (shopInfo.OwnerUserID == GameFacade.LocalPlayerUserID )// 如果已经开摆了，打开history准备发送商品
                {
                    OpenSellerStallUIController(holder, shopInfo);
                }
                else // 如果我是顾客，则看别人摆地摊
                {
                    // A shop owned by someone else opens the buyer view only while it is open. A
                    // closed shop shows a floating notice and opens nothing.
                    if (!shopInfo.IsOpen)
                    {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_SHOP_IS_CLOSED"));
                        return ;
                    }
                    OpenBuyerStallUIContorller(holder);
                    
                }
              

            }
            else
            {
                ToggleFullScreenBG();
                CloseUI(m_marketBoothController);
                CloseUI(m_fullInventoryController);
            }
        }

        #endregion

        #region NamedPet
        /// <summary>
        /// Named pet toggle. data[0] is a ushort entity ID, and the backdrop is flipped before the
        /// branch.
        /// </summary>
        private void OnToggleNamedPet(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_namedPetController == null)
            {
                ushort entityID = (ushort)(data[0]);
                // A valid ID switches the click state to "namedpet", opens the panel and shows
                // that animal in 3D.
                if (entityID != InteractEntity.InvalidID)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleClickState, "namedpet");
                    Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                    m_namedPetController = OpenUI<UIHudNamedPetController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_namedPetController.transform.localScale = GetUIScale();
                    m_namedPetController.show3DAnimal(entityID);
                    m_fullScreenBGController.changeWindowBg(670, 299) ;
                }
                else
                {
                    // With an invalid ID this second toggle undoes the one at the start, so no
                    // backdrop stays up and no panel opens.
                    ToggleFullScreenBG();
                }
            }
            else
            {
                // Closing restores the "general" click state and closes the backdrop controller
                // directly, not through ToggleFullScreenBG, so the HUD_PART_LOCK enable event is
                // not sent on this path.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleClickState, "general");
                CloseUI(m_fullScreenBGController);
                CloseUI(m_namedPetController);

            }
        }
        #endregion

        #region Achievement
        /// <summary>
        /// Opening closes the inventory, 3D character and item info panels first. It does not open
        /// a backdrop itself; the changeWindowBg call below uses m_fullScreenBGController as it
        /// already is.
        /// </summary>
        private void OnToggleAchievement(params object[] data)
        {
            if (m_achievementController == null)
            {
                CloseUI(m_fullInventoryController);
                CloseUI(m_3dCharacterController);
                CloseUI(m_fullItemInfoController);
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_achievementController = OpenUI<UIHudAchievementController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_achievementController.transform.localScale = GetUIScale();
                m_fullScreenBGController.changeWindowBg(1118, 75);
            }
            else
            {
                ToggleFullScreenBG();
                CloseUI(m_achievementController);
            }
        }
        #endregion
        #region CaveElevator
        /// <summary>
        /// Cave elevator toggle. Opening flips the backdrop on before the panel.
        /// </summary>
        private void OnToggleCaveElevator(params object[] data)
        {
            if (m_CaveElevatorController == null)
            {
                ToggleFullScreenBG();

                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_CaveElevatorController = OpenUI<UIHudCaveElevatorController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_CaveElevatorController.transform.localScale = GetUIScale();
                m_fullScreenBGController.changeWindowBg(750, -3);
            }
            else
            {
                // Closing restores the "general" click state and toggles the backdrop before
                // closing it directly.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleClickState, "general");
                ToggleFullScreenBG();
                CloseUI(m_fullScreenBGController);
                CloseUI(m_CaveElevatorController);
            }
        }
        #endregion
        #region TransferStation
        /// <summary>
        /// Transfer station toggle. Its open and close steps follow the same order as the cave
        /// elevator's.
        /// </summary>
        private void OnToggleTransferStation(params object[] data)
        {
            if (m_transferStationController == null)
            {
                ToggleFullScreenBG();

                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_transferStationController = OpenUI<UIHudTransferStationController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_transferStationController.transform.localScale = GetUIScale();
            }
            else
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleClickState, "general");
                ToggleFullScreenBG();
                CloseUI(m_fullScreenBGController);
                CloseUI(m_transferStationController);
            }
        }
        #endregion
        #region Friend

        /// <summary>
        /// Friend panel toggle. The backdrop flips first, and the close branch also closes the
        /// backdrop controller and restores the "general" click state.
        /// </summary>
        private void OnToggleFriendHud(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_friendController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_friendController = OpenUI<UIHudFriendController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_friendController.transform.localScale = GetUIScale();
                m_fullScreenBGController.changeWindowBg(1130, 69);
            }
            else
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleClickState, "general");
                CloseUI(m_fullScreenBGController);
                CloseUI(m_friendController);
            }
        }
        #endregion
        #region  ViewStyle
        /// <summary>
        /// Asks the follow camera to switch its view style with the fixed arguments (-1, null,
        /// false).
        /// </summary>
        private void OnToggleViewStyle(params object[] data)
        {
            FollowCamera.instance.ToggleViewStyle(-1, null, false);
        }

        private void OnToggleTiltShift(params object[] data)
        {
            FollowCamera.instance.ToggleTiltShift();
        }
        #endregion
        #region Inventory
        /// <summary>
        /// Shared backdrop toggle. Opening it sends HUD_PART_LOCK with Hide for all HUD parts, and
        /// closing it sends Enable. Handlers call it once to open and once to close so the two stay
        /// paired.
        /// </summary>
        void ToggleFullScreenBG()
        {
            if (m_fullScreenBGController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                m_fullScreenBGController = OpenUI<UIHudFullScreenBGController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_fullScreenBGController.transform.localScale = GetUIScale();
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.HUD_PART_LOCK, HUDParts.All, EHudPartState.Hide);
            }
            else
            {
                CloseUI(m_fullScreenBGController);
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.HUD_PART_LOCK, HUDParts.All, EHudPartState.Enable);

            }
        }

        /// <summary>
        /// data[0] is a bool. true opens the 3D character panel unless it is already open, and
        /// false closes it if it is open, so repeated calls with the same value change nothing.
        /// </summary>
        private void OnToggleCharacterInfo(params object[] data)
        {
            bool show = (bool)data[0];
            if (show)
            {
                if (m_3dCharacterController == null)
                {
                    Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                    m_3dCharacterController = OpenUI<UIHud3DCharacterController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_3dCharacterController.transform.localScale = GetUIScale();
                }
            }
            else
            {
                if (m_3dCharacterController != null)
                {
                    CloseUI(m_3dCharacterController);
                }

            }
        }
        /// <summary>
        /// Opens or closes the full inventory for stall or shop use without a backdrop. data[0] is
        /// the style and data[1] an optional int operation, where 0 only allows closing, 1 only
        /// allows opening and -1 allows both.
        /// </summary>
        private void OnToggleMiniInventory(params object[] data)
        {
            EFullInventoryStyle type;
            int operation = -1;
            // With no data, or a null first value, the style falls back to single mode. Single
            // mode never opens anything here, so such a call can only close the panel.
            if (data == null || data.Length < 1)
            {
                type = EFullInventoryStyle.ESingleMode;
            }
            else
            {
                if (data.Length > 1)
                {
                    operation = (int)data[1];
                }
                if (data[0] == null)
                {
                    type = EFullInventoryStyle.ESingleMode;
                }
                else
                {
                    type = (EFullInventoryStyle)data[0];

                }
            }
            // Opening needs no inventory open and an operation other than 0. For example, {
            // EShopMode, 1 } opens a shop-mode inventory, while { EShopMode, 0 } with nothing open
            // does nothing.
            if (m_fullInventoryController == null && operation != 0)
            {
                // Only stall and shop styles open the panel.
                if (type == EFullInventoryStyle.EStallMode || type == EFullInventoryStyle.EShopMode)
                {
                    Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                    m_fullInventoryController = OpenUI<UIHudFullInventoryController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_fullInventoryController.transform.localScale = GetUIScale();
                    m_fullInventoryController.SetMode(type);
                }

            }
            else if (m_fullInventoryController != null && operation != 1)
            {
                // Runs when an inventory is open and the operation is not 1. For example, {
                // EStallMode, 0 } or no data at all closes it, while { EStallMode, 1 } leaves it
                // open.
                CloseUI(m_fullInventoryController);
            }
        }
        /// <summary>
        /// Full inventory toggle with the backdrop flipped first. data[0] is a bool that also opens
        /// the item info panel when true.
        /// </summary>
        private void OnToggleFullInventory(params object[] data)
        {
            ToggleFullScreenBG();
            if (m_fullInventoryController == null)
            {
                Transform uiHudPanelDynamic = UIBaseScene.SceneUIRoot.Find("UIHudPanelDynamic");
                // The item info panel is opened before the inventory, under the same parent panel.
                if ((bool)data[0])
                {
                    m_fullItemInfoController = OpenUI<UIHudFullItemInfoController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                    m_fullItemInfoController.transform.localScale = GetUIScale();
                }
                m_fullInventoryController = OpenUI<UIHudFullInventoryController>(uiHudPanelDynamic, Vector3.zero, EUIAnchor.Center);
                m_fullInventoryController.transform.localScale = GetUIScale();
                m_fullInventoryController.SetMode(EFullInventoryStyle.ESingleMode);
                m_fullScreenBGController.changeWindowBg(1216, 26);
            }
            else
            {
                // Closing closes the inventory together with the shop, 3D character, storage box
                // and item info panels, whichever of them are open.
                CloseUI(m_fullInventoryController);
                CloseUI(m_shopController);
                CloseUI(m_3dCharacterController);
                CloseUI(m_storageBoxController);
                CloseUI(m_fullItemInfoController);
            }
        }
        #endregion
        /// <summary>
        /// Adds the resource IDs of these HUD controllers to the caller's preload list. The list is
        /// appended to, not cleared, and no check is made for IDs already present.
        /// </summary>
        public override void AppendPreloadResouceIDs(List<ResourceID> list)
        {
            list.Add(UIHudKillNotificationController.GetResourceID());
            list.Add(UIHudDropController.GetResourceID());
            list.Add(UIHudTargetArrowController.GetResourceID());
            list.Add(UIHudInventoryController.GetResourceID());
            list.Add(UIHudFullInventoryController.GetResourceID());
            list.Add(UIHudStorageBoxController.GetResourceID());
            list.Add(UIHudShopController.GetResourceID());
            list.Add(UIHud3DCharacterController.GetResourceID());
            list.Add(UIHudFullScreenBGController.GetResourceID());
            list.Add(UIHudCountDownController.GetResourceID());
            list.Add(UIHudChemReactionController.GetResourceID());
            list.Add(UIHudTipManagerController.GetResourceID());
            list.Add(UIHudTransferStationController.GetResourceID());

            list.Add(UIHudMovingJoystickController.GetResourceID());
            list.Add(UIHudAimJoystickController.GetResourceID());
            list.Add(UIHudLocalPlayerInfoController.GetResourceID());
            list.Add(UIHudOtherPlayerInfoController.GetResourceID());
            list.Add(UIHudNamedPetController.GetResourceID());
            list.Add(UIHudNavigationController.GetResourceID());
        }


    }
}
