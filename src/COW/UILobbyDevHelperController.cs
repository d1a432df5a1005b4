/*
 * Runs the lobby screen that serves as both the login entry and a development helper. Its buttons
 * start a guest or PlatformType.Facebook login, or jump straight into a single-player or
 * direct-connect multiplayer game using room and user IDs typed into the screen. Before any of
 * these, the chosen language is saved. The controller observes the UIModelLogin model: a
 * successful login connects to the game server, and a new-user result switches to the character
 * creation panel. That panel drives a 3D preview model whose hero, colours and cloth are written
 * back into the login model, and Update rotates the model by drag or by the held rotate buttons.
 */
using System;
using System.Collections.Generic;
using SolneZa;
using TsiU;
using System.Linq;
using UnityEngine;

namespace COW
{
    public class UILobbyDevHelperController : UIBaseController, IUIModelDataChangeObserver
    {
        /// <summary>
        /// View elements built in OnUIInit; every handler below reads or writes through it.
        /// </summary>
        private UILobbyDevHelperViewElement m_View;
        /// <summary>
        /// Login model this controller observes; it is registered in OnUIInit and unregistered in
        /// OnUIDestory.
        /// </summary>
        private UIModelLogin m_Model;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_DEV_HELPER;
        }

        /// <summary>
        /// Wires the buttons, text inputs and 3D drag triggers. It seeds the room and user IDs and
        /// starts observing the login model. It also moves the 3D model group under the UI root.
        /// </summary>
        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UILobbyDevHelperViewElement>();

            // Starts with the in-game info display off; OnToggleDebugInfo flips it.
            COWGameEntry.SHOW_GAME_INFO = false;
            EventDelegate.Add(m_View.BtnShowDebugInfo.onClick, OnToggleDebugInfo);
            EventDelegate.Add(m_View.BtnEnterGameSG.onClick, OnBtnEnterGameSGClick);
            EventDelegate.Add(m_View.BtnEnterGameMG.onClick, OnBtnEnterGameMGClick);
            EventDelegate.Add(m_View.RoomIDInput.onChange, OnRoomIDChanged);
            EventDelegate.Add(m_View.UserIDInput.onChange, OnUserIDChanged);
            EventDelegate.Add(m_View.BtnGuestLogin.onClick, OnGotoLogin);
            EventDelegate.Add(m_View.BtnFacebookLogin.onClick, OnGotoFBLogin);
            
            EventDelegate.Add(m_View.taiwanIcon.onClick, OnTaiwanBtnClick);
            EventDelegate.Add(m_View.indonesiaIcon.onClick, OnIndonesiaBtnClick);

            // The rotate buttons need press and release events rather than clicks, so a
            // UIEventTrigger is added. Holding a button sets a per-frame spin that Update applies.
            UIEventTrigger cwBtnEventTrigger = m_View.BtnRotationCW.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(cwBtnEventTrigger.onPress, OnBtnCWPress);
            EventDelegate.Add(cwBtnEventTrigger.onRelease, OnBtnCWRelease);

            UIEventTrigger ccwBtnEventTrigger = m_View.BtnRotationCCW.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(ccwBtnEventTrigger.onPress, OnBtnCCWPress);
            EventDelegate.Add(ccwBtnEventTrigger.onRelease, OnBtnCCWRelease);

            UIEventTrigger drag3DCharaterTrigger = m_View.character3D.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(drag3DCharaterTrigger.onDragStart, OnDrag3DStart);
            EventDelegate.Add(drag3DCharaterTrigger.onDrag, OnDraging3D);
            EventDelegate.Add(drag3DCharaterTrigger.onDragEnd, OnDrag3DEnd);

            // Room ID is a random four-digit number, 1000 to 9999, because the upper bound is
            // exclusive.
            int randomRoomID = UnityEngine.Random.Range(1000, 10000);
            m_View.RoomIDLabel.text = randomRoomID.ToString();
            // Called directly so the generated room ID is parsed into GameConfig.GameServerMatchID
            // straight away.
            OnRoomIDChanged();
            // The -1 default marks "never saved". A random ID in 1000 to int.MaxValue-1 is used
            // then, and OnUserIDChanged stores it under the same key for later sessions.
            int savedUserID = PlayerPrefs.GetInt("local_user_id", -1);
            if (savedUserID == -1)
            {
                savedUserID = UnityEngine.Random.Range(1000, int.MaxValue);
            }
            m_View.UserIDLabel.text = savedUserID.ToString();
            OnUserIDChanged();

            m_Model = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
            m_Model.RegisterDataChangedNotification(this);
           

            GameFacade.RegisterEvent(EventID.UI_FB_LOG_IN_DONE, OnFacebookNotify);

            // The preview model only exists when the view supplies a group. Otherwise currentModel
            // stays null, and Update skips rotation.
            item3DModelGroup = m_View.group3DModel;
            if (item3DModelGroup != null)
            {
                GameObject vParent = NGUITools.GetRoot(item3DModelGroup.gameObject);
                item3DModelGroup.transform.parent = vParent.transform;
                currentModel = m_View.itemModel;    

            }
        }

        /// <summary>
        /// Registers the character-creation handlers and rolls a random avatar. It opens on the
        /// login panel with the debug and creation groups hidden, and picks the language marker.
        /// </summary>
        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            m_View.OnUIOpen();
            m_View.BtnRandomNickname.SetVisible(false);
            
            EventDelegate.Add(m_View.BtnToggleDebugGroup.onClick, OnToggleDebguGroupClick);
            EventDelegate.Add(m_View.nicknameIpt.onChange, OnNickNameChange);
            EventDelegate.Add(m_View.BtnRandomNickname.onClick, OnRandomNicknameClick);
            EventDelegate.Add(m_View.BtnRandomAvatar.onClick, OnRandomAvatarClick);


            EventDelegate.Add(m_View.skinColorChoosen.OnColorChange, OnSkinColorChange);
            EventDelegate.Add(m_View.hairColorChoosen.OnColorChange, OnHairColorChange);
            EventDelegate.Add(m_View.eyeColorChoosen.OnColorChange, OnEyeColorChange);
            EventDelegate.Add(m_View.clothChoosen.OnClothChange, OnClothChange);
            EventDelegate.Add(m_View.onSexChange, OnSexChanged);
            
            EventDelegate.Add(m_View.BtnAvatarDone.onClick, OnClickRegisterNewCharacter);

            // The register-user request event carries a nickname that OnSetNickName places into
            // the input field.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.UI_LOGIN_REG_USER_REQUEST, OnSetNickName);
            _uiInited = true;
            // Picks random skin, hair, eye and cloth indices so the creation panel never starts
            // empty.
            OnRandomAvatarClick();

            m_View.BtnToggleDebugGroup.SetVisible(false);
            m_View.DebugUIGroup.SetActive(false);
            m_View.loginPanel.SetActive(true);
            m_View.CharacterCreaterGroup.SetActive(false);


            
            // Only the two Chinese variants and Indonesian have a selector. Any other current
            // language falls back to Traditional Chinese.
            LocLang lang = LocManager.instance.CurrentLanguage;
            if (lang != LocLang.SimplifiedChinese && lang != LocLang.TraditionalChinese && lang != LocLang.Indonesia)
            {
                lang = LocLang.TraditionalChinese;
            }
            SetUIByLang(lang);

            

        }

        /// <summary>
        /// The model group was moved under the UI root in OnUIInit, so it is destroyed explicitly
        /// here.
        /// </summary>
        protected override void OnUIDestory()
        {
            Destroy(item3DModelGroup);
            base.OnUIDestory();
            m_Model.UnRegisterDataChangedNotification(this);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.UI_LOGIN_REG_USER_REQUEST, OnSetNickName);

        }

        /// <summary>
        /// Parses the room label into the match ID. When parsing fails, the error is logged and the
        /// previous match ID is kept.
        /// </summary>
        private void OnRoomIDChanged()
        {
            String lRoomID = m_View.RoomIDLabel.text;
            try
            {
                GameConfig.GameServerMatchID = (UInt64) int.Parse(lRoomID);
            }
            catch
            {
                Debugger.LogError("RoomID: invalid input");
            }
        }

        /// <summary>
        /// Sets the local player ID from the label and saves it to PlayerPrefs, which OnUIInit
        /// reads on the next start. When parsing fails, neither is changed.
        /// </summary>
        private void OnUserIDChanged()
        {
            String lUserID = m_View.UserIDLabel.text;
            try
            {
                int lNewLocalUserID = int.Parse(lUserID);

                GameFacade.LocalPlayerUserID =(UInt64) lNewLocalUserID;
                PlayerPrefs.SetInt("local_user_id", lNewLocalUserID);
            }
            catch
            {
                Debugger.LogError("RoomID: invalid input");
            }
        }

        /// <summary>
        /// Direct multiplayer entry: online game flag on, online service off, match owner reset to
        /// 0.
        /// </summary>
        private void OnBtnEnterGameMGClick()
        {
            LocManager.instance.SetAndSaveLocLang(LangSetting);

            GameFacade.IsOnlineGameFlag = true;
            GameFacade.HasOnlineServiceFlag = false;

            GameConfig.GameServerMatchOwnerID = 0;

            // A server address saved by the server selection screen replaces the configured one
            // only when both IP and port keys exist. Otherwise the current GameConfig values are
            // used.
            if(PlayerPrefs.HasKey(UISelectServerController.SERVER_IP_KEY) && PlayerPrefs.HasKey(UISelectServerController.SERVER_PORT_KEY))
            {
                GameConfig.GameServerAddr = PlayerPrefs.GetString(UISelectServerController.SERVER_IP_KEY);
                GameConfig.GameServerPort = PlayerPrefs.GetInt(UISelectServerController.SERVER_PORT_KEY);
            }

            LobbyManager.instance.RandomNicknameForDicectConnectedMultiplayer();
            Debug.Log("gs ip: " + GameConfig.GameServerAddr + ", port " + GameConfig.GameServerPort);
            LobbyManager.instance.EnterOnlineGameRoom();

            LobbyManager.instance.LocalSaveUserInfo();
        }
       
        /// <summary>
        /// Single-player entry: both online flags off before LobbyManager starts the local game.
        /// </summary>
        private void OnBtnEnterGameSGClick()
        {
            LocManager.instance.SetAndSaveLocLang(LangSetting);

            GameFacade.IsOnlineGameFlag = false;
            GameFacade.HasOnlineServiceFlag = false;

            LobbyManager.instance.EnterSingleGame();

            LobbyManager.instance.LocalSaveUserInfo();
        }

        /// <summary>
        /// Guest login through the login model. The outcome arrives later in OnDataChanged as a
        /// login OK or new-user property change.
        /// </summary>
        private void OnGotoLogin()
        {
            LocManager.instance.SetAndSaveLocLang(LangSetting);

            GameFacade.IsOnlineGameFlag = true;
            GameFacade.HasOnlineServiceFlag=true;
         
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().Login(PlatformType.Guest);
        }
        
        /// <summary>
        /// Language picked on this screen. Each entry and login handler saves it with
        /// SetAndSaveLocLang before leaving.
        /// </summary>
        private  LocLang LangSetting;
        private void OnGotoFBLogin()
        {
            LocManager.instance.SetAndSaveLocLang(LangSetting);
            GameFacade.IsOnlineGameFlag = true;
            GameFacade.HasOnlineServiceFlag = true;
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().Login(PlatformType.Facebook);
        }

        /// <summary>
        /// Stores the language and puts the selection frame 10 units below the matching flag icon.
        /// Both Chinese variants use the Taiwan icon. Any other value is stored but leaves the
        /// frame where it is.
        /// </summary>
        private void SetUIByLang(LocLang lang)
        {

            LangSetting = lang;
            if ( lang == LocLang.TraditionalChinese ||lang == LocLang.SimplifiedChinese)
            {
                m_View.selectLanguageFrame.transform.localPosition =
                    m_View.taiwanIcon.transform.localPosition + new Vector3(0, -10.0f, 0);
            }
            else if (lang == LocLang.Indonesia)
            {
                m_View.selectLanguageFrame.transform.localPosition =
                    m_View.indonesiaIcon.transform.localPosition + new Vector3(0, -10.0f, 0);
            }
        }

        private void OnTaiwanBtnClick()
        {
            SetUIByLang(LocLang.TraditionalChinese);
        }


        private void OnIndonesiaBtnClick()
        {
            SetUIByLang(LocLang.Indonesia);
        }
        

        private void OnToggleDebugInfo()
        {
            COWGameEntry.SHOW_GAME_INFO = !COWGameEntry.SHOW_GAME_INFO;
        }

        /// <summary>
        /// Visibility comes from GameConfig.EnableServerSelection, re-read on every frame via
        /// Update, so a runtime config change shows or hides the ID fields and direct-entry
        /// buttons.
        /// </summary>
        private void UpdateServerSelectionVisibility()
        {
            bool bVisible = GameFacade.GetGameConfig().EnableServerSelection;
            m_View.UserIDInput.SetVisible(bVisible);
            m_View.UserIDLabel.SetVisible(bVisible);
            m_View.RoomIDInput.SetVisible(bVisible);
            m_View.RoomIDLabel.SetVisible(bVisible);
            m_View.BtnEnterGameSG.SetVisible(bVisible);
            m_View.BtnEnterGameMG.SetVisible(bVisible);
            m_View.BtnShowDebugInfo.SetVisible(bVisible);
        }

        /// <summary>
        /// Drag rotation wins over the hold buttons in the same frame. A drag delta of 20 turns the
        /// model 0.75*20 = 15 degrees about Y once and is then cleared. A held button adds 3 or -3
        /// degrees on every frame until released.
        /// </summary>
        public void Update()
        {
            UpdateServerSelectionVisibility();
            if (currentModel != null)
            {
                if (item3DModelRotation != 0)
                {
                    currentModel.transform.Rotate(0, 0.75f * item3DModelRotation, 0);
                    item3DModelRotation = 0;
                }
                else if (item3DModelCW != 0)
                {
                    currentModel.transform.Rotate(0, 1f * item3DModelCW, 0);

                }
            }
        }

        /// <summary>
        /// Acts only on the login model. propID can carry several flags at once, so both checks run
        /// independently.
        /// </summary>
        public void OnDataChanged(UIBaseModel model, uint propID, params object[] param)
        {
            if (model.GetModelType() == (uint)UIModelId.Login)
            {
                UIModelLogin vLoginModel = (UIModelLogin) model;
                if (BitArray.HasFlag(propID, UIModelLogin.PropID_LoginRetOK))
                {
                    // For a login OK change, the first parameter is the location ID, which is cast
                    // to UInt64 and used to load and connect to the game server.
                    UInt64 locationId = (UInt64) param[0];
                    vLoginModel.LoadAndConnectToGameServer(locationId);
                }

                // login server success, but new user
                if (BitArray.HasFlag(propID, UIModelLogin.PropID_LoginRetNewUser))
                {
                    Debug.Log("new user, trying to register");
                    ShowCharacterCreationUI();
                }
            }
        }
        
        private void ShowCharacterCreationUI()
        {
            m_View.loginPanel.SetActive(false);
            m_View.CharacterCreaterGroup.SetActive(true);
        }
        
        

        private static void GoDialogCallback(EUIDialogResult InResult)
        {
        }

        private static void WRONG_NICKNAME_Callback(EUIDialogResult InResult)
        {
        }

        /// <summary>
        /// Validates the nickname, then asks the login model to register it. A rejected name shows
        /// a dialog and sends nothing.
        /// </summary>
        private void OnClickRegisterNewCharacter()
        {
            //register
        
            string nickname = m_View.nicknameIpt.value;

            if (string.IsNullOrEmpty(nickname))
            {
                DialogManager.ShowUIDialogInfo(GoDialogCallback, LocManager.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"));
                return;
            }
            // Names under 3 characters or made only of digits are rejected, so "ab" and "12345"
            // both fail.
            if (nickname.Length < 3 || nickname.All(Char.IsDigit))
            {
                Debugger.Log(nickname.Length.ToString());
                DialogManager.ShowUIDialogInfo(WRONG_NICKNAME_Callback, LocManager.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"));
                return;
            }

            // Newlines and spaces are removed after validation, so the length check above counts
            // them.
            string showname = nickname.Replace("\n", string.Empty);
            showname = showname.Replace(" ", string.Empty);
            
            GameFacade.IsOnlineGameFlag = true;
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().RequestRegister(showname);

        }

        /// <summary>
        /// Flag mask of login-model properties this observer wants; any other model gets 0, meaning
        /// no notifications.
        /// </summary>
        public uint GetInterestedPropID(UIBaseModel model)
        {
            if (model.GetModelType() == (uint)UIModelId.Login)
            {
                return UIModelLogin.PropID_LoginRetOK | UIModelLogin.PropID_LoginRetNewUser | 128u;
            }

            return 0;
        }

        /// <summary>
        /// Only a Facebook-done event whose first item is LoginReason.Init continues into the login
        /// model; other reasons are ignored.
        /// </summary>
        private void OnFacebookNotify(params object[] data)
        {
            FaceBookManager.LoginReason vReason = (FaceBookManager.LoginReason) data[0];
            if (vReason == FaceBookManager.LoginReason.Init)
            {
                SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().OnFacebookLogin();
            }
        }

        private GameObject item3DModelGroup;
        private GameObject currentModel ;

        /// <summary>
        /// Swaps the preview to the hero at idx in the HeroData list and records it as the selected
        /// hero. Hero ID 102 sets Gender 0 and the cloth_m_ icons; every other hero sets Gender 1
        /// and the cloth_f_ icons.
        /// </summary>
        private void Change3DCharacter(int idx)
        {
            List<HeroData> herolist = TSingleton<ConfigDataManager>.instance.GetDataList<HeroData>();
            
            LobbyManager.instance.SetSelectHero(herolist[idx]);
            
            UIModelLogin uilogin = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
            
            if(herolist[idx].ID == 102)
            {
                uilogin.Gender = 0;
                m_View.clothIcon0.spriteName = "cloth_m_0";
                m_View.clothIcon1.spriteName = "cloth_m_1";
                m_View.clothIcon2.spriteName = "cloth_m_2";
            }
            else
            {
                uilogin.Gender = 1;
                m_View.clothIcon0.spriteName = "cloth_f_0";
                m_View.clothIcon1.spriteName = "cloth_f_1";
                m_View.clothIcon2.spriteName = "cloth_f_2";
            }
            GameObject modelObj = TSingleton<ResourceManager>.instance.GetResource(herolist[idx].ResShowModel) as GameObject;
            // The new model takes the old model's position, rotation and scale so the swap keeps
            // the same framing. The old one is then destroyed and replaced.
            GameObject newModel = (GameObject)GameObject.Instantiate(modelObj, currentModel.transform.position, currentModel.transform.rotation);

            newModel.transform.parent = m_View.modelContainer.transform;
            newModel.transform.localScale = currentModel.transform.localScale;
            
            if (currentModel != newModel)
            {
                GameObject.Destroy(currentModel);
            }
            
            currentModel = newModel;
            
            
            // Reapplies the current cloth and colours, since the freshly instantiated model starts
            // with its own.
            refreshAvatarColor();

        }

        private void OnNickNameChange()
        {
        }
        
        /// <summary>
        /// Receives the register-user request event; data[0] is the nickname string shown in the
        /// input.
        /// </summary>
        private void OnSetNickName(params object[] data)
        {
            String nickname = (string) data[0];
            m_View.nicknameIpt.value = nickname;
        }

        private void OnRandomNicknameClick()
        {
            Debug.Log("OnRandomNicknameClick==========");
        }
        
        private void OnSexChanged()
        {
            // The view's sex value doubles as the index into the hero list.
            Change3DCharacter(m_View.currentSex);
        }

        private void OnRandomAvatarClick()
        {
           
            
            // Random.Range with ints excludes the upper bound, so each index falls in 0 to
            // length-1. Cloth is 0 to 2.
            m_View.skinColorChoosen.setSelectedIdx(UnityEngine.Random.Range(0,m_View.skinColorChoosen.getColorLength()));
            m_View.hairColorChoosen.setSelectedIdx(UnityEngine.Random.Range(0,m_View.hairColorChoosen.getColorLength()));
            m_View.eyeColorChoosen.setSelectedIdx(UnityEngine.Random.Range(0,m_View.eyeColorChoosen.getColorLength()));
            int modelIdx = UnityEngine.Random.Range(0, 3);
               
            m_View.clothChoosen.setSelectedIdx(UnityEngine.Random.Range(0,3));

        }

        /// <summary>
        /// Degrees per frame applied by Update while the button is held; release resets to 0.
        /// </summary>
        private void OnBtnCWPress()
        {
            item3DModelCW = 3f;
        }

        private void OnBtnCWRelease()
        {
            item3DModelCW = 0;
        }

        private void OnBtnCCWPress()
        {
            item3DModelCW = -3f;
        }

        private void OnBtnCCWRelease()
        {
            item3DModelCW = 0;
        }

        private bool _uiInited = false;
        private int currentSex = 1;
        /// <summary>
        /// Screen x of the last drag event, used to compute the next drag delta.
        /// </summary>
        private float _dragPosX = 0.0f;
        /// <summary>
        /// One-shot drag delta; Update consumes it and sets it back to 0.
        /// </summary>
        private float item3DModelRotation = 0;
        /// <summary>
        /// Continuous spin from the rotate buttons: 3, -3 or 0.
        /// </summary>
        private float item3DModelCW = 0;

        private void OnDrag3DStart()
        {
            _dragPosX = UICamera.lastEventPosition.x;
        }

        private void OnDrag3DEnd()
        {
            _dragPosX = 0;
        }

        /// <summary>
        /// The delta is previous minus current x, so dragging left gives a positive value. Only
        /// real movement produces a rotation.
        /// </summary>
        private void OnDraging3D()
        {
            if (_dragPosX != UICamera.lastEventPosition.x)
            {
                item3DModelRotation =  _dragPosX - UICamera.lastEventPosition.x;
                _dragPosX = UICamera.lastEventPosition.x;
            }
        }

        private void OnToggleDebguGroupClick()
        {
            m_View.DebugUIGroup.SetActive(!m_View.DebugUIGroup.active);
        }

        private bool IsAllCharacterInfoValid()
        {
            return true;
        }

        /// <summary>
        /// Recolours the preview when it has a TestAvatar. The chosen index is stored in the login
        /// model as a byte for registration either way.
        /// </summary>
        private void OnSkinColorChange()
        {
            TestAvatar ta = currentModel.GetComponentInChildren<TestAvatar>();
            if (ta != null)
            {
                ta.changeSkinColor(m_View.skinColorChoosen.getSelectColor());
            }
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().AvatarSkinID =(byte) m_View.skinColorChoosen.getSelectedIdx();
        }
        
        private void OnHairColorChange()
        {
            TestAvatar ta = currentModel.GetComponentInChildren<TestAvatar>();
            if( ta !=null)
            {
                ta.changeHairColor(m_View.hairColorChoosen.getSelectColor());
            }
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().AvatarHairID =(byte) m_View.hairColorChoosen.getSelectedIdx();
        }
        private void OnEyeColorChange()
        {
            TestAvatar ta = currentModel.GetComponentInChildren<TestAvatar>();
            if(ta !=null)
            {
                ta.changeEyeColor(m_View.eyeColorChoosen.getSelectColor());
            }
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().AvatarEyeID =(byte) m_View.eyeColorChoosen.getSelectedIdx();
        }

        private void OnClothChange()
        {
            refreshAvatarColor();
        }

        /// <summary>
        /// Applies cloth and all three colours to the preview and stores the cloth ID. For sex 1
        /// the selected index is used as is. Otherwise it is offset by 3, so selection 2 becomes
        /// cloth and AvatarClothesID 5. With no TestAvatar on the model, nothing is changed.
        /// </summary>
        private void refreshAvatarColor()
        {
            TestAvatar ta = currentModel.GetComponentInChildren<TestAvatar>();
            if (ta != null)
            {
                if (currentSex != m_View.currentSex)
                {
                    currentSex = m_View.currentSex;
                }
                
                if (currentSex == 1)
                {
                    ta.changeCloth(m_View.clothChoosen.getSelectCloth());
                    SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().AvatarClothesID =(byte) m_View.clothChoosen.getSelectedIdx();
                }
                else
                {
                    ta.changeCloth(m_View.clothChoosen.getClothByIdx(m_View.clothChoosen.getSelectedIdx()+3));
                    SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().AvatarClothesID =(byte) (m_View.clothChoosen.getSelectedIdx()+3);
                }
                
                ta.changeSkinColor(m_View.skinColorChoosen.getSelectColor());
                ta.changeHairColor(m_View.hairColorChoosen.getSelectColor());
                ta.changeEyeColor(m_View.eyeColorChoosen.getSelectColor());
                
            }
        }
    }



}
