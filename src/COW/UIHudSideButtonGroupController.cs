/*
 * Drives the HUD's side button strip: it binds view buttons to handlers, slides the settings
 * button group in and out, shows chat input and emote panels, and adds reward banners. OnUIInit
 * wires the view once, OnUIOpen syncs the audio toggles and registers global event handlers, and
 * OnUIDestory removes those same four handlers. Most clicks dispatch events through the current
 * game event dispatcher rather than acting directly. Incoming events hide or show button groups
 * and toggle the chat panel. The chat panel's state lives in _isChattingUIEnable, and the settings
 * group's in _specBtnToggle.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneZa;
using DG.Tweening;
using Winter;
using TsiU;

namespace COW
{
    public class UIHudSideButtonGroupController : UIBaseController
    {
        private UIHudSideButtonGroupView m_View;
        private List<HudFaceAnimListItemSlotView> m_faceAnimListItems = new List<HudFaceAnimListItemSlotView>();
        private Player _currentPlayer;
        protected UnityEngine.GameObject m_faceAnimListItemPrefabRes = null;
        private HudFaceAnimListItemSlotView currentSelectedItem;

        /// <summary>
        /// Resting local position of the settings container, captured before OnUIInit pushes it
        /// offscreen; both slide targets are computed from it.
        /// </summary>
        private Vector3 _specBtnGroupOriginalPos;
        /// <summary>
        /// True while the settings container is slid in; it starts false, which matches the
        /// offscreen position set in OnUIInit.
        /// </summary>
        private bool _specBtnToggle;

        private ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;

        /// <summary>
        /// Flipped on every event 103; the chat group and input focus follow it, so each event
        /// alternates open and closed.
        /// </summary>
        private bool _isChattingUIEnable;
        private const string URL_FB_TW = "https://www.facebook.com/examplefarmpage";
        private const string URL_FB_ID = "https://publisher.example";
        #region Init & Destory

        public UIHudSideButtonGroupController() : base()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDSIDEBUTTONGROUP;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIHudSideButtonGroupView>();

            _specBtnGroupOriginalPos = m_View.btnSpecContainer.transform.localPosition;
            // Starts the container 500 units to the right, so with an original x of 100 it sits at
            // 600 until the toggle slides it back to 100.
            m_View.btnSpecContainer.transform.localPosition += new Vector3(500f, 0f, 0f);
            m_View.sideInfoBannerGroup.init();

            m_View.chattingEmotionGroup.init();
            m_View.chattingEmotionGroup.SetVisible(false);
            m_View.chattingEmotionGroup.refreshList();

            EventDelegate.Add(m_View.InventoryBtn.onClick, OnInventoryBtnClick);
            EventDelegate.Add(m_View.GameInfoBtn.onClick, OnGameInfoBtnClick);
            EventDelegate.Add(m_View.btnAnnouncement.onClick, OnAnnouncementBtnClick);

            EventDelegate.Add(m_View.btnRankinglist.onClick, OnRankinglistBtnClick);
            EventDelegate.Add(m_View.btnFacebook.onClick, OnFacebookBtnClick);
            EventDelegate.Add(m_View.btnTeleToHome.onClick, OnTeleHomeBtnClick);
            EventDelegate.Add(m_View.btnSpec.onClick, OnToggleSpecGroupBtnClick);
            EventDelegate.Add(m_View.btnViewStyle.onClick, OnViewStyleBtnClick);

            EventDelegate.Add(m_View.btnChattingClose.onClick, OnChattingCloseBtnClick);
            // Pressing submit in the chat input and clicking the general button both run the same
            // send path.
            EventDelegate.Add(m_View.ChattingIpt.onSubmit, OnChattingGeneralBtnClick);
            EventDelegate.Add(m_View.btnChattingGeneralBtn.onClick, OnChattingGeneralBtnClick);
            EventDelegate.Add(m_View.btnChattingEmotion.onClick, OnChattingEmotionBtnClick);
            // The close button shares the emote button's handler, so it flips the same two
            // visibility states rather than forcing them off.
            EventDelegate.Add(m_View.closeChattingGroupBtn.onClick, OnChattingEmotionBtnClick);

            EventDelegate.Add(m_View.btnMusicToggle.onChange, OnMusicBtnClick);
            EventDelegate.Add(m_View.btnSfxToggle.onChange, OnSfxBtnClick);

            m_View.chattingGroup.SetVisible(false);
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // The toggles are set from the audio manager before the user can touch them, so the
            // onChange handlers write back the current state.
            m_View.btnMusicToggle.value = AudioManager.instance.MusicOn;
            m_View.btnSfxToggle.value = AudioManager.instance.SoundEffectOn;

            // The home teleport button is shown only when the explore manager reports that the
            // player is not exploring; this is checked once per open.
            m_View.btnTeleToHome.SetVisible(!TSingleton<ExploreManager>.instance.IsExploring());

            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.HUD_PART_LOCK, OnPlayerControllerLock);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.INVENTORY_SELECT_TOGGLE, OnPlayerControllerLimit);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.ADD_SIDE_INFO, OnAddSideInfoHandle);
            // Every handler registered here is unregistered in OnUIDestory with the same id and
            // delegate; keep the two lists matched.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(103u, OnTogglerChattingUIHandle);

            m_View.debugGroup.SetActive(false);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.HUD_PART_LOCK, OnPlayerControllerLock);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.INVENTORY_SELECT_TOGGLE, OnPlayerControllerLimit);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.ADD_SIDE_INFO, OnAddSideInfoHandle);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(103u, OnTogglerChattingUIHandle);
        }
        #endregion

        private void OnPlayerControllerLock(params object[] data)
        {
            // Expects data[0] as a boxed uint part mask and data[1] as an EHudPartState; any other
            // boxed type throws when unboxed.
            uint HUDPartsUI = (uint)data[0];
            EHudPartState State = (EHudPartState)data[1];
            // The All branch also sets rightSideGroup, and the RightSide check below runs
            // afterwards, so a mask passing both checks sets the same state twice.
            if (HUDParts.HasFlag(HUDPartsUI, HUDParts.All))
            {
                if (State == EHudPartState.ON)
                {
                    m_View.btnSpec.SetVisible(true);
                    m_View.btnSpecContainer.SetVisible(true);
                    m_View.rightSideGroup.SetActive(true);
                }
                else
                {
                    m_View.btnSpec.SetVisible(false);
                    m_View.btnSpecContainer.SetVisible(false);
                    m_View.rightSideGroup.SetActive(false);
                }
            }

            if (HUDParts.HasFlag(HUDPartsUI, HUDParts.RightSide))
            {
                if (State == EHudPartState.ON)
                {
                    m_View.rightSideGroup.SetActive(true);
                }
               else
                {
                    m_View.rightSideGroup.SetActive(false);
                }
            }

        }

        private void OnPlayerControllerLimit(params object[] data)
        {
            // The inventory button and both settings controls share one flag, so disabling the
            // inventory also hides the settings group.
            bool isInventoryUsable = (bool)data[0];
            m_View.InventoryBtn.gameObject.SetActive(isInventoryUsable);
            m_View.btnSpec.gameObject.SetActive(isInventoryUsable);
            m_View.btnSpecContainer.gameObject.SetActive(isInventoryUsable);
        }

        #region handle follow manager data
        private void OnInventoryBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleFullInventory, true);
        }

        private void OnViewStyleBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleViewStyle);
        }

        private void OnGameInfoBtnClick()
        {
            // Flips a static flag, so the setting stays in place across instances of this
            // controller.
            COWGameEntry.SHOW_GAME_INFO = !COWGameEntry.SHOW_GAME_INFO;
        }

        private void OnRankinglistBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleRankinglist);
        }

        private void OnFacebookBtnClick()
        {
            // Traditional Chinese opens the first constant URL; every other language falls through
            // to the second.
            SolneZa.LocLang Lang = TSingleton<LocManager>.instance.CurrentLanguage;
            switch (Lang)
            {
                case LocLang.TraditionalChinese:
                    Application.OpenURL(URL_FB_TW);
                    break;
                default:
                    Application.OpenURL(URL_FB_ID);
                    break;
            }
        }

        private void OnAnnouncementBtnClick()
        {
            // Sends the last-read index and the queue size, so listeners can work out how many
            // announcements remain unread.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ANNOUNCEMENT_FETCHED,
                FarmManager.instance.mLastReadAnnouncementIndex,
                FarmManager.instance.mAnnoucementQueue.Count);
        }

        private void OnChattingEmotionBtnClick()
        {
            // Shows the emote panel and hides the right side group together, then reverses both on
            // the next click, keeping them mutually exclusive.
            m_View.chattingEmotionGroup.SetVisible(m_View.chattingEmotionGroup.isVisible != true);
            m_View.rightSideGroup.SetActive(m_View.rightSideGroup.active != true);
        }
        #endregion

        #region member property

        /// <summary>
        /// Fetches the local player on first access and keeps it cached; a new lookup happens only
        /// while the cached value is null.
        /// </summary>
        private Player getPlayer
        {
            get
            {
                if (_currentPlayer == null)
                {
                    _currentPlayer = GameFacade.CurrentLocalPlayer();
                }
                return _currentPlayer;
            }
        }
        #endregion

        #region TeleportPlayer

        /// <summary>
        /// enable player to telepot to some special spawn area
        /// </summary>
        private void OnTeleHomeBtnClick()
        {
            // Uses spawner id 0 as the home point.
            QuickTeleToTarget(0);
        }

        #endregion

        private void OnToggleSpecGroupBtnClick()
        {
            _specBtnToggle = !_specBtnToggle;
            if (_specBtnToggle)
            {
                // Both branches tween over 0.35 seconds, and the sprite swap happens at once.
                // Clicking during a tween starts a new tween toward the other target.
                m_View.btnSpecContainer.transform.DOLocalMoveX(_specBtnGroupOriginalPos.x, 0.35f);
                m_View.btnSpec.GetComponentInChildren<UISprite>().spriteName = "btnsetup_back";
                m_View.btnSpec.normalSprite = "btnsetup_back";
            }
            else
            {
                m_View.btnSpecContainer.transform.DOLocalMoveX(_specBtnGroupOriginalPos.x + 500f, 0.35f);
                m_View.btnSpec.GetComponentInChildren<UISprite>().spriteName = "btnsetup";
                m_View.btnSpec.normalSprite = "btnsetup";
            }
            // The unread announcement count is refreshed on every slide in either direction.
            m_View.LblAnnouncementCount.text = FarmManager.instance.UnreadAnnouncementCount.ToString();
        }

        private void QuickTeleToTarget(int spawnID)
        {
            Spawner spawner = TSingleton<SpawnerManager>.instance.GetSpawner(spawnID);
            // TeleportTo receives both the spawner's position and its rotation, so the player also
            // takes the spawn's facing.
            getPlayer.TeleportTo(spawner.Position, spawner.Rotation);
        }

        private void OnMusicBtnClick()
        {
            AudioManager.instance.SetMusicOn(m_View.btnMusicToggle.value);
        }
        private void OnSfxBtnClick()
        {
            AudioManager.instance.SetSoundEffectOn(m_View.btnSfxToggle.value);
            // The confirmation sound plays only when effects are being turned on, since it would
            // be silent otherwise.
            if (m_View.btnSfxToggle.value)
            {
                AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID, 1f);
            }
        }

        /// <summary>
        /// 增加金钱或物品的右侧信息
        /// </summary>
        /// <param name="data"></param>
        private void OnAddSideInfoHandle(params object[] data)
        {
            ESideInfoType t = (ESideInfoType)data[0];
            // data[1] must be boxed as uint; casting it to int makes values above int.MaxValue
            // wrap to negative.
            int num = (int)(uint)data[1]; //增加的值

            // Stays empty for any side info type other than Money or Item, and the banner is still
            // added with an empty sprite name.
            string resName = string.Empty;
            switch (t)
            {
                case ESideInfoType.Money:
                    resName = "other_money";
                    break;
                case ESideInfoType.Item:
                    // Only the Item case reads data[2], so Money events can send two elements.
                    ItemBase item = (ItemBase)data[2];
                    resName = item.GetIcon();
                    break;
            }

            m_View.sideInfoBannerGroup.AddSideInfo(resName, num);
        }

        /// <summary>
        /// Dispatches event 103, which this controller also handles, so closing takes the same
        /// toggle path as any other chat toggle.
        /// </summary>
        private void OnChattingCloseBtnClick()
        {
            //关闭聊天系统
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(103u);
        }

        private void OnChattingGeneralBtnClick()
        {
            // Skips empty input, which also guarantees the Substring below has at least one
            // character.
            if (m_View.ChattingIpt.value != string.Empty)
            {
                string str = m_View.ChattingIpt.value;
                string lastWord = str.Substring(str.Length - 1, 1);//获得传入语句最后一个字符
                // Both the ASCII and the full-width exclamation mark select the "0#1#" prefix; any
                // other final character selects "0#0#".
                if (lastWord == "!" ||
                    lastWord == "！")
                {
                    getPlayer.GSTalk("0#1#" + m_View.ChattingIpt.value);
                }
                else
                {
                    getPlayer.GSTalk("0#0#" + m_View.ChattingIpt.value);
                }
                // The input is cleared only after a message has been sent, and empty submits leave
                // it as it was.
                m_View.ChattingIpt.value = string.Empty;
            }
        }
        private void OnTogglerChattingUIHandle(params object[] data)
        {
            int distance = 0;
            // The optional first argument must be a boxed int if present; events without data
            // still toggle.
            if (data.Length > 0)
            {
                distance = (int)data[0];
            }

            _isChattingUIEnable = !_isChattingUIEnable;
            m_View.chattingGroup.SetVisible(_isChattingUIEnable);
            // Focuses the input when the chat opens and releases focus when it closes.
            m_View.ChattingIpt.isSelected = _isChattingUIEnable;
        }

        private void toggleDebugGroup(bool tog)
        {
            m_View.debugGroup.SetActive(tog);
        }
    }
}
