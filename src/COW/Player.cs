/*
 * Runs one farming-game character as a Unity component. CreatePlayer builds it from hero config,
 * and Init then wires input, avatar parts, the replicated stat pool, inventory, the AI and
 * behaviour trees and effects in a fixed order. Each frame the AI tree's output request feeds the
 * behaviour tree, UpdateKinematics walks the CharacterController over the cell grid, and
 * PostUpdate refreshes the local player's focus, indicators, tips and charging. Fire input runs
 * from a press in StartCharging to a release in TryStartFire, then StartFire and a StartFire_*
 * handler. InventoryAnimTime steps the action through its stages, AnimAffect applies it from an
 * animation event, and StopFire ends it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TsiU;
using SolneZa;
using System.Linq;
using Winter;
using DG.Tweening;
using DG.Tweening.Core;

namespace COW
{
    /// <summary>
    /// Also acts as its own buff carrier and tip provider: buff calls are forwarded to
    /// BuffCarrierImp, and the tip methods near the end return this player's talk text and screen
    /// position.
    /// </summary>
    public class Player : AttackableEntity, Winter.IInteractBuffCarrier, Winter.ITipInfoProvider_GSTalk, Winter.ITipInfoProvider_Common
    {
        /// <summary>
        /// Slot indices into the replicated data pool. OnUserDefineReplicationInfo registers each
        /// index with its own storage type, so each property must read and write its slot with that
        /// same type.
        /// </summary>
        protected const int PRI_DATA_INDEX_CURHP = 0;
        protected const int PRI_DATA_INDEX_MAXHP = 1;
        protected const int PRI_DATA_INDEX_CURSP = 2;
        protected const int PRI_DATA_INDEX_MAXSP = 3;
        protected const int PRI_DATA_INDEX_GOLD = 4;
        protected const int PRI_DATA_INDEX_SCORE = 5;
        protected const int PRI_DATA_INDEX_KILLS = 6;
        protected const int PRI_DATA_INDEX_TOOL_CHARGED_LEVEL = 7;
        protected const int PRI_DATA_INDEX_LIFT_CHARGED_LEVEL = 8;

        /// <summary>
        /// The pool size is one past the last index. A new slot needs an index after
        /// LIFT_CHARGED_LEVEL, and this size then grows with it.
        /// </summary>
        protected const int POOL_SIZE = PRI_DATA_INDEX_LIFT_CHARGED_LEVEL + 1;

        /// <summary>
        /// Stays INVALID until CreatePlayer assigns it. EntityID exposes this value narrowed to a
        /// byte.
        /// </summary>
        protected PlayerID m_PlayerID = PlayerID.INVALID;

        public int InteractIdxInGroup;
        /// <summary>
        /// Grid cell under the player after the last walking step. SimWalking keeps the previous
        /// value so it can undo a step that ends in a non-walkable cell.
        /// </summary>
        private MatchGrid.Cell StandingCell = null;

        public PlayerSkillSet SkillSet;
        /// <summary>
        /// Added to the hero's base MaxHp and MaxSp by UpdateMaxHp and UpdateMaxSp. The float is
        /// truncated to int there, so 12.9 adds 12.
        /// </summary>
        public float HpAddOn;
        public float SpAddOn;

        public bool IsInFriendZone { get; set; }

        /// <summary>
        /// Reacts only to the Character skill. Both CharLevel-sourced buffs are removed before
        /// their new values are added, so each kind stays a single buff from that source. The
        /// lift-charge cap is then reset from config for the new level.
        /// </summary>
        public void OnLevelChanged(EPlayerSkillType skillType, byte oldLevel, byte newLevel)
        {
            if (skillType != EPlayerSkillType.Character)
            {
                return;
            }
            RemoveInteractBuff((ushort)2, EInteractBuffSource.CharLevel);
            RemoveInteractBuff((ushort)3, EInteractBuffSource.CharLevel);
            AddInteractBuff(2, EInteractBuffSource.CharLevel, GetHpAddOnByLevel(newLevel));
            AddInteractBuff(3, EInteractBuffSource.CharLevel, GetSpAddOnByLevel(newLevel));
            // Level 1 reads entry 0, and levels past the end of the config array reuse the last
            // entry. Example: with an array of length 3, new level 5 gives min(2, 4) = 2.
            int maxIdx = Math.Min(GameFacade.GetGameConfig().CharMaxRaiseDifficulty.Length - 1, (int)(newLevel - 1));
            mMaxRaiseDifficulty = GameFacade.GetGameConfig().CharMaxRaiseDifficulty[maxIdx];
            //GS 统计
            if (newLevel >= 4)
            {
                // Fires on every level change that lands at level 4 or higher, not only on the
                // first.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GS_SURVEY, new object[] { SurveyType.Advanced });
            }
        }

        /// <summary>
        /// Maps a 1-based level onto LevelAddonHP and clamps at the last entry. Example: with 5
        /// entries, level 3 reads index 2 and level 9 reads index 4. Levels start at 1, because
        /// level 0 would read index -1.
        /// </summary>
        int GetHpAddOnByLevel(byte level)
        {
            int lefvelAddOnLen = HeroData.LevelAddonHP.Length;
            if (level - 1 < lefvelAddOnLen)
            {
                return HeroData.LevelAddonHP[(int)level - 1];
            }
            else
            {
                return HeroData.LevelAddonHP[lefvelAddOnLen - 1];
            }
        }

        /// <summary>
        /// Same clamped 1-based lookup as GetHpAddOnByLevel, on LevelAddonSP.
        /// </summary>
        int GetSpAddOnByLevel(byte level)
        {
            int levelAddOnLen = HeroData.LevelAddonSP.Length;
            if (level - 1 < levelAddOnLen)
            {
                return HeroData.LevelAddonSP[(int)level - 1];
            }
            else
            {
                return HeroData.LevelAddonSP[levelAddOnLen - 1];
            }
        }

        /// <summary>
        /// Writes MaxHP as the hero base plus the truncated add-on, through the replicated pool,
        /// and returns it. CurHP is left unchanged, so a lower max can leave current HP above it
        /// until the next write.
        /// </summary>
        private int UpdateMaxHp()
        {
            MaxHP = m_HeroData.MaxHp + (int)HpAddOn;
            return MaxHP;
        }

        private int UpdateMaxSp()
        {
            MaxSP = m_HeroData.MaxSp + (int)SpAddOn;
            return MaxSP;
        }

        public uint LastEnergyGenTime { get; set; }

        /// <summary>
        /// True once the current or last walking move has recorded a wall contact in the
        /// move-compensation data.
        /// </summary>
        public bool IsControllerHit()
        {
            return m_MCInfo.hit != null;
        }

        /// <summary>
        /// Flips wall sliding and returns the new state. CreatePlayer starts every player with it
        /// off.
        /// </summary>
        public bool ToggleMoveCompensation()
        {
            m_MCInfo.enabled = !m_MCInfo.enabled;
            return m_MCInfo.enabled;
        }

        /// <summary>
        /// Per-move scratch data for wall sliding. It is a struct held in a mutable field, so Start
        /// and Finish called through m_MCInfo change that field in place; calling them on a copy
        /// would change nothing the player sees.
        /// </summary>
        struct MoveCompensationInfo
        {
            public bool enabled;
            public bool active;
            public Vector3 startPosition;
            public ControllerColliderHit hit;

            /// <summary>
            /// Opens a move window. It stores the position before CharacterController.Move and
            /// clears any old hit, so OnControllerColliderHit records only contacts from this move.
            /// It does nothing while sliding is disabled.
            /// </summary>
            public void Start(Vector3 startPosition)
            {
                if (!enabled)
                {
                    return;
                }
                this.startPosition = startPosition;
                active = true;
                hit = null;
            }

            /// <summary>
            /// Closes the window, so collisions raised outside SimWalking's move are not recorded.
            /// </summary>
            public void Finish()
            {
                if (!enabled)
                {
                    return;
                }
                active = false;
            }
        }

        MoveCompensationInfo m_MCInfo;

        public override Vector3 GetAttackableCenterWS()
        {
            // The attack center is the transform position plus the controller's center offset
            // scaled by 1.75.
            return CachedTransform.position + m_CharacterController.center * 1.75f;
        }

        public override float GetAttackableRadius()
        {
            return m_CharacterController.radius;
        }

        public override AttackableEntity.EAttackableType GetEntityType()
        {
            return (AttackableEntity.EAttackableType.EPlayer);
        }

        /// <summary>
        /// Reads the Character skill level, the same level that OnLevelChanged receives.
        /// </summary>
        public int PlayerLevel
        {
            get
            {
                return SkillSet.GetSkillLevel(EPlayerSkillType.Character);
            }
        }

        public int InfoVersion { get; set; }

        protected ulong m_UserID;
        public ulong UserID
        {
            get { return m_UserID; }
            set
            {
                m_UserID = value;
            }
        }

        public PlayerID PlayerID
        {
            get { return m_PlayerID; }
            protected set { m_PlayerID = value; }
        }

        public override byte EntityID
        {
            // Narrowed to a byte, so only the low 8 bits of the PlayerID are kept.
            get { return (byte)(m_PlayerID); }
        }

        protected string m_NickName;
        public string NickName
        {
            get { return m_NickName; }
            internal set
            {
                m_NickName = value;
            }
        }

        /// <summary>
        /// These two setters write the aim values directly, with no input involved.
        /// </summary>
        internal void ForceAimDirection(Vector3 dir)
        {
            m_AimDirection = dir;
        }

        internal void ForceAimDistance(float dist)
        {
            m_AimDistance = dist;
        }

        #region Camera Materials

        private FollowCamera m_FollowCamera;

        /// <summary>
        /// Finds the FollowCamera two parents above the main camera on first use and caches it. The
        /// lookup runs again whenever the cached reference is null.
        /// </summary>
        public FollowCamera MyFollowCamera
        {
            get
            {
                if (m_FollowCamera == null)
                {
                    m_FollowCamera = Camera.main.transform.parent.parent.GetComponent<FollowCamera>();
                }
                return m_FollowCamera;
            }
        }

        #endregion

        /// <summary>
        /// The setter also switches the physics state. UpdateKinematics returns early while flying
        /// and resumes walking once the flag clears.
        /// </summary>
        public override bool IsFlying
        {
            get
            {
                return m_IsFlying;
            }
            set
            {
                this.m_IsFlying = value;
                this.m_PhysXData.PhysXState = value ? EPhysXState.Flying : EPhysXState.Walking;
            }
        }

        #region State Attributes

        protected TsiU.TBlackBoard m_BlackBoard;

        protected SolneZa.UserControlHandler m_UserControl;

        protected CharacterController m_CharacterController;

        /// <summary> 角色朝向 </summary>
        protected Vector3 m_AimDirection;

        protected float m_AimDistance;

        protected PlayerAttributes m_Attributes;
        public PlayerAttributes Attributes
        {
            get { return m_Attributes; }
        }

        #endregion

        #region Character

        /// <summary>
        /// Returns the hero config ID. With no hero data it returns -1 cast to uint, which is
        /// uint.MaxValue.
        /// </summary>
        public uint HeroID
        {
            get { return (uint)(m_HeroData == null ? -1 : (int)m_HeroData.GetID()); }
        }

        protected HeroData m_HeroData;
        public HeroData HeroData
        {
            get
            {
                return m_HeroData;
            }
        }

        public bool CanActivateTrigger()
        {
            return mCanActivateTrigger;
        }

        public PlayerFarmDex FarmDex
        {
            get { return mFarmDex; }
        }

        /// <summary>
        /// The base player reports a ping of 0 and ignores writes; the property is virtual, so a
        /// subclass can override it.
        /// </summary>
        public virtual ushort PingTime
        {
            get { return 0; }
            set { }
        }

        public Transform ToolSlot
        {
            get { return mToolSlot; }
        }

        /// <summary>
        /// Adds with no bound or sign check and announces the amount through ADD_GOLD. The write to
        /// Gold also runs OnGoldChanged through the pool's change handler.
        /// </summary>
        public void AddGold(int count)
        {
            Gold += count;
            MoneyTip moneyTip = new MoneyTip(count);
            GameFacade.DispatchEvent(EventID.ADD_GOLD, new object[] { count });
        }

        /// <summary>
        /// Refuses, leaving gold unchanged, when the balance is short, so callers must check the
        /// result. Example: with 30 gold, ConsumeGold(50) returns false; ConsumeGold(20) leaves 10
        /// and shows a -20 money tip.
        /// </summary>
        public bool ConsumeGold(int count)
        {
            if (Gold < count)
            {
                return false;
            }
            Gold -= count;
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GOLD_WITH_SELF, new object[] { Gold, this });
            AudioManager.instance.PlayOneShot(ResourceIDDef.SFX_MONEY_CHANGE, 1f);
            MoneyTip moneyTip = new MoneyTip(-count);
            GameFacade.DispatchEvent(EventID.TIP_ACTIVE, new object[] { ETipType.ChangeMoney, moneyTip });
            return true;
        }

        /// <summary>
        /// Adds, clamps to MaxSP and always returns true. Example: CurSP 95, MaxSP 100, count 10
        /// ends at 100.
        /// </summary>
        public bool AddSp(int count)
        {
            CurSP += count;
            if (CurSP > MaxSP)
            {
                CurSP = MaxSP;
            }
            return true;
        }

        /// <summary>
        /// All or nothing: with CurSP 4, ConsumeSp(5) returns false and spends nothing.
        /// </summary>
        public bool ConsumeSp(int count)
        {
            if (CurSP < count)
            {
                return false;
            }
            CurSP -= count;
            return true;
        }

        public bool HasEnoughSp(int count)
        {
            return CurSP >= count;
        }

        public Inventory GetInventory()
        {
            return mInventory;
        }

        public HoldGroup GetHoldGroup()
        {
            return mHoldGroup;
        }

        #endregion

        #region Behavior Tree / AI

        protected PlayerAIWorkingData m_AIWorkingData;
        protected PlayerBevWorkingData m_BevWorkingData;

        protected TsiU.TBTAction m_AITree;
        protected TsiU.TBTAction m_BevTree;

        #endregion

        #region Visual Effets

        List<CommonBoneEffect> m_boneEffects;

        #endregion

        #region TrialSmoke

        /// <summary>
        /// UpdateTrailSmoke compares this value with movement speed, so smoke shows once the
        /// velocity magnitude exceeds 0.5.
        /// </summary>
        public const float ShowTrailMinTime = 0.5f;

        protected ParticleSystem m_TrailSmokeEffect;
        protected bool m_TrailSmokeShowing = false;

        #endregion

        #region EmotionEfx
        protected ParticleSystem m_EmotionEffect;
        protected bool m_EmotionEfxShowing = false;
        #endregion

        #region Charge Efx
        protected ParticleSystem m_ChargeLevelUpEffect;
        protected ParticleSystem m_ChargeUpdateEffect;
        protected bool m_ChargeUpdateShowing = false;
        #endregion
        #region Bored Anim
        /// <summary>
        /// Bored-idle flags. SimWalking sets the start flag once the player stands still with
        /// boredom allowed. It clears the flag, and stops the bored animation, when the player
        /// moves or boredom is turned off.
        /// </summary>
        private bool _isBoredInvokeTimeStart = false;
        private float _currtBoredRepeatCount = 0;
        private bool _isBoredAnimStart = false;
        private float _boredAnimRepeatTime = 6f;
        private bool _isNeedBored = true;

        /// <summary>
        /// Tweens the second material's texture offset to the target over 0.3 seconds, on the first
        /// Renderer found among the children.
        /// </summary>
        private void changeFaceByUV(float UVoffsetX, float UVoffsetY)
        {
            Renderer rend = GetComponentInChildren<Renderer>();
            DOTween.To(() => { return rend.materials[1].mainTextureOffset; }, x => { rend.materials[1].mainTextureOffset = x; }, new Vector2(UVoffsetX, UVoffsetY), 0.3f);
        }

        /// <summary>
        /// Finds the sprite with this name in the emotion atlas and shifts the face texture
        /// sideways to its column. Example: a sprite at x = 256 in a 1024-wide atlas gives offset
        /// 0.25. An unknown name, an empty name or a missing atlas leaves both the face and
        /// currentFaceName unchanged.
        /// </summary>
        public virtual void changeFaceByName(string faceName)
        {
            if (m_Attributes.emotionAtlasData != null && faceName != string.Empty)
            {
                List<UISpriteData> sprites = m_Attributes.emotionAtlasData.spriteList;
                float atlasWidth = m_Attributes.emotionAtlasData.spriteMaterial.mainTexture.width;
                for (int i = 0; i < sprites.Count; i++)
                {
                    if (sprites[i].name == faceName)
                    {
                        _currentFaceName = faceName;
                        changeFaceByUV(sprites[i].x / atlasWidth, 0f);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Name of the last face applied by changeFaceByName; it starts as general.
        /// </summary>
        string _currentFaceName = "general";
        public string currentFaceName
        {
            get
            {
                return _currentFaceName;
            }
        }
        #endregion

        #region Private Data

        private const float IPHONE_DPI = 326f;
        private const float MAX_ROTATION_DELTA = 300f;
        private const float ROTATION_EXPONENT = 3f;

        protected PlayerAudioComponent m_audioComponent;

        protected PlayerAnimComponent m_AnimComponent;

        private bool isStallOwner = false;

        protected PhysXData m_PhysXData;

        protected byte mGender;
        protected byte mEyeID;
        protected byte mSkinID;
        protected byte mHairID;
        protected byte mClothesID;

        protected bool mCanActivateTrigger;
        protected PlayerFarmDex mFarmDex;
        protected Transform mToolSlot;
        protected bool mInitialized;

        /// <summary>
        /// Game time of the last respawn, or -1 before any respawn.
        /// </summary>
        protected float m_RespawnTime = -1f;
        private bool m_bBtnEnableReset = true;
        private bool m_UltraBtEnabled = true;
        private bool m_AccumBtEnabled = true;

        /// <summary>
        /// Seconds since the last StartFire. Only the local player's UpdateTipInfoProviders adds to
        /// it, and IsIdleLong reads it.
        /// </summary>
        private float mIdleTime;

        #endregion

        #region Current Grid & Map Operation

        /// <summary>
        /// Builds a player of type T from hero config. A heroID of 0xFFFF picks a random hero
        /// first. Every field that Init reads (IDs, team, hero data, appearance) is set before Init
        /// runs, so this order must be kept. If no hero matches, the model resource stays INVALID
        /// and the hero data stays null.
        /// </summary>
        public static Player CreatePlayer<T>(Transform container, ulong userID, PlayerID playerID, ETeamID teamID, ushort heroID, byte gender, byte eyeID, byte skinID, byte hairID, byte clothesID) where T : Player
        {
            ResourceID modelResID = ResourceID.INVALID;

            HeroData _heroData = null;
            List<HeroData> heroList = ConfigDataManager.instance.GetDataList<HeroData>();//select hero randomly
            if (heroID == 0xFFFF)
            {
                // Random.Range with int bounds excludes the upper bound, so any index from 0 to
                // Count-1 can be chosen.
                HeroData randHero = heroList[UnityEngine.Random.Range(0, heroList.Count)];
                heroID = (ushort)randHero.ID;
            }

            foreach (HeroData heroData in heroList)
            {
                if (heroData.ID == heroID)
                {
                    modelResID = heroData.ResID;
                    _heroData = heroData;
                    break;
                }
            }

            GameObject model = ResourceManager.instance.CreateResInstance<GameObject>(modelResID);
            model.name = playerID.ToString();
            model.transform.parent = container;
            Player player = model.AddComponent<T>();
            player.UserID = userID;
            player.PlayerID = playerID;
            player.TeamID = teamID;
            player.m_HeroData = _heroData;
            player.mGender = gender;
            player.mEyeID = eyeID;
            player.mSkinID = skinID;
            player.mHairID = hairID;
            player.mClothesID = clothesID;
            // Wall sliding starts off for every new player; ToggleMoveCompensation turns it on.
            player.m_MCInfo.enabled = false;
            player.Init();
            return player;
        }

        protected override bool SetVisible(bool visible)
        {
            if (base.SetVisible(visible))
                return true;

            return false;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Opts the entity into per-frame updates from its base class.
            NeedUpdate = true;
        }

        /// <summary>
        /// Init_LocalPlayer moved audio to the follow camera, so the local player hands it back to
        /// the default listener here. Inventory and holding are cleared before the destroy event
        /// goes out.
        /// </summary>
        protected override void OnOnDestroy()
        {
            if (this.IsLocalPlayer())
            {
                AudioManager.instance.EnableDefaultListener(true);
            }

            mInventory.Clear();
            mHoldGroup.Destroy();

            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.PLAYER_DESTROY, new object[] { this });
        }

        /// <summary>
        /// Local-only setup: three input axes (left in a fixed region, right with a configured
        /// type, center floating), camera-relative input, an audio listener on the follow camera,
        /// ground indicators and HUD-lock and pet-name handlers. Remote players never create
        /// m_UserControl or the indicators, so code that uses them must check IsLocalPlayer first.
        /// </summary>
        private void Init_LocalPlayer()
        {

            m_UserControl = new SolneZa.UserControlHandler();
            m_UserControl.AddAxisData(Axis.Axis_X_Left, Axis.Axis_Y_Left, 15f, UserControlAxisData.EAxisDataType.Left, EAxisPositionType.FixedRegion);
            m_UserControl.AddAxisData(Axis.Axis_X_Right, Axis.Axis_Y_Right, 15f, UserControlAxisData.EAxisDataType.Right, UserControlConfigs.RightAxixType);
            m_UserControl.AddAxisData(Axis.Axis_X_Center, Axis.Axis_Y_Center, 15f, UserControlAxisData.EAxisDataType.Center, EAxisPositionType.Float);

            m_UserControl.SetCameraDir(GameFacade.GetCameraRight(), GameFacade.GetCameraForward());

            MyFollowCamera.gameObject.AddComponent<AudioListener>();
            AudioManager.instance.EnableDefaultListener(false);

            LoadIndicators();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.HUD_PART_LOCK, OnPlayerControllerLock);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.PET_NAMED, OnPlayerPetNamed);

            // Offline, the local player becomes the farm owner.
            if (!GameFacade.IsOnlineGameFlag)
            {
                FarmManager.instance.OwnerUserID = UserID;
            }
            CheckTutorialOnSpawn();

            mFarmDex = new PlayerFarmDex();
        }

        /// <summary>
        /// Starts the cave tutorial or the big-market tutorial after a 2 second delay, each only if
        /// it is still new, depending on the selected map mode.
        /// </summary>
        void CheckTutorialOnSpawn()
        {
            if (TSingleton<GameMapsManager>.instance.GetSelectedGameMapModeType() == EGameModeType.Cave)
            {
                FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_Cave_, 2f);
            }
            if (TSingleton<GameMapsManager>.instance.GetSelectedGameMapModeType() == EGameModeType.BigMarket)
            {
                FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_EnterBigMarket_, 2f);
            }
        }

        /// <summary>
        /// data[0] carries the new pet name.
        /// </summary>
        void OnPlayerPetNamed(params object[] data)
        {
            BarnManager.instance.SetAnimalNameDone(this, (string)data[0]);
        }

        /// <summary>
        /// HUD lock events carry a part mask and a state; only the move axis part is handled.
        /// Enabling that HUD part unlocks the controller, and any other state locks it.
        /// </summary>
        void OnPlayerControllerLock(params object[] data)
        {
            uint partsMask = (uint)data[0];
            EHudPartState state = (EHudPartState)data[1];
            if (HUDParts.HasFlag(partsMask, HUDParts.MoveAxis))
            {
                if (state == EHudPartState.Enable)
                    m_UserControl.isPlayerControllerLocked = false;
                else
                    m_UserControl.isPlayerControllerLocked = true;
            }
        }

        /// <summary>
        /// Creates the physics state and both trees. The behaviour data takes m_AnimComponent, so
        /// this must run after Init_Avatar. The AI data takes m_UserControl, which stays null for
        /// remote players.
        /// </summary>
        void InitPhysAIBehaviors()
        {
            m_PhysXData = new PhysXData();
            m_BlackBoard = new TsiU.TBlackBoard();

            this.m_AIWorkingData = new PlayerAIWorkingData();
            m_AIWorkingData.Owner = this;
            m_AIWorkingData.UserController = m_UserControl;
            m_AIWorkingData.OutputRequest = null;
            m_AITree = PlayerAITreeFactory.GetTree();

            m_BevWorkingData = new PlayerBevWorkingData();
            m_BevWorkingData.Owner = this;
            m_BevWorkingData.TargetRequest = null;
            m_BevWorkingData.PhysXdata = m_PhysXData;
            m_BevWorkingData.AnimComponent = m_AnimComponent;
            m_BevTree = PlayerBevTreeFactory.GetTree();
        }

        /// <summary>
        /// Effect prefabs are spawned under the player. Bone effects are gathered including
        /// inactive children, so they can be started by key later.
        /// </summary>
        void Init_Effects()
        {
            InitTrailSmoke();
            InitEmtionEfx();
            InitChargeEfx();

            m_boneEffects = new List<CommonBoneEffect>();
            CommonBoneEffect[] effects = GetComponentsInChildren<CommonBoneEffect>(true);
            foreach (var effect in effects)
            {
                m_boneEffects.Add(effect);
            }
        }

        /// <summary>
        /// Finds the controller, animation, audio and attribute components and applies the chosen
        /// look. The controller starts disabled and stays so until EnableController or OnRespawn,
        /// so the player cannot move before then.
        /// </summary>
        void Init_Avatar()
        {
            m_CharacterController = gameObject.GetComponent<CharacterController>();
            m_CharacterController.enabled = false;

            //Animation
            m_AnimComponent = gameObject.GetComponentInChildren<PlayerAnimComponent>();
            m_AnimComponent.Init(this);
            //Audio
            m_audioComponent = gameObject.GetComponentInChildren<PlayerAudioComponent>();
            m_audioComponent.Init(this);

            m_Attributes = gameObject.GetComponent<PlayerAttributes>();

            // Offline, the nickname is generated from the local user ID; online, it comes from the
            // lobby.
            if (!GameFacade.IsOnlineGameFlag)
            {
                m_NickName = PlayerNickNameGen.GetNickNameSafe((uint)GameFacade.LocalPlayerUserID);
            }
            else
            {
                m_NickName = LobbyManager.instance.UserNickname;
            }
            //Clothes
            if (m_Attributes.BodyRenderer != null && m_Attributes.FaceRenderer != null)
            {
                // Eye, skin and hair colours are set on both the new clothes material and the face
                // material, so body and face match.
                ResourceID clothesMatID = FarmManager.instance.GetClothesMat(mClothesID);
                Material clothesMat = ResourceManager.instance.CreateResInstance<Material>(clothesMatID);
                m_Attributes.BodyRenderer.material = clothesMat;

                Material faceMat = m_Attributes.FaceRenderer.material;
                Color c = FarmManager.instance.GetEyeColor(mEyeID);
                clothesMat.SetColor("_EyeColor", c);
                faceMat.SetColor("_EyeColor", c);

                c = FarmManager.instance.GetSkinColor(mSkinID);
                clothesMat.SetColor("_SkinColor", c);
                faceMat.SetColor("_SkinColor", c);
                c = FarmManager.instance.GetHairColor(mHairID);
                clothesMat.SetColor("_HairColor", c);
                faceMat.SetColor("_HairColor", c);
            }
        }

        /// <summary>
        /// Setup order matters. Local input comes first so the AI data can take it, and avatar
        /// components come before the trees so the behaviour data can take the animator. HP and SP
        /// start at their maxima, then come hierarchy, inventory, trees, effects, buffs and skills.
        /// Offline, the local player's save is applied after all this and SP regeneration starts.
        /// </summary>
        protected void Init()
        {
            if (this.IsLocalPlayer())
            {
                Init_LocalPlayer();
            }

            Init_Avatar();

            m_IsDead = false;
            // Current values start at their maxima. Example: base MaxHp 100 with HpAddOn 0 gives
            // CurHP 100.
            CurHP = UpdateMaxHp();
            CurSP = UpdateMaxSp();

            InitTransformHierachy();
            InitInventory();
            InitPhysAIBehaviors();
            Init_Effects();

            // 初始化 Buff 管理器
            BuffCarrierImp = new InteractBuffCarrierImp(this);

            // 初始化技能管理器
            SkillSet = new PlayerSkillSet(this);

            // The save loads last, so it overwrites the defaults set above.
            if (IsLocalHosted && !GameFacade.IsOnlineGame())
            {
                SaveLoadManager.instance.LoadPlayerInfoFileToPlayer(this);
            }

            if (!GameFacade.IsOnlineGame())
            {
                StartEnergyGenCoroutine();
            }

            IsChargingStarted = false;

            mInitialized = true;
        }

        void StartEnergyGenCoroutine()
        {
            StartCoroutine(EnergyGenCoroutine());
        }

        /// <summary>
        /// Loops for the player's lifetime. Every CharEnergyGenIntervalSec seconds it adds SP,
        /// using the home rate when the current grid is a house map; AddSp clamps at MaxSP.
        /// </summary>
        IEnumerator EnergyGenCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds((float)GameFacade.GetGameConfig().CharEnergyGenIntervalSec);

                if (CurrentMatchGrid != null && CurrentMatchGrid.MapType == EMapType.House)
                {
                    AddSp(GameFacade.GetGameConfig().CharEnergyEachGenSP_AtHome);
                }
                else
                {
                    AddSp(GameFacade.GetGameConfig().CharEnergyEachGenSP);
                }
            }
        }

        /// <summary>
        /// The inventory starts with slot 0 selected. The hold group is optional: without a Holding
        /// child that has a HoldGroup component, mHoldGroup stays null.
        /// </summary>
        protected void InitInventory()
        {
            mInventory = new Inventory(0, this);
            mInventory.Select(0);

            Transform holdingSlot = FindTransformByName("Holding");
            if (holdingSlot != null)
            {
                mHoldGroup = holdingSlot.GetComponent<HoldGroup>();
                if (mHoldGroup != null) mHoldGroup.Init(this);
            }
        }

        protected void InitTransformHierachy()
        {
            mToolSlot = FindTransformByName("ToolSlot");
        }

        public void EnableController()
        {
            m_CharacterController.enabled = true;
        }

        /// <summary>
        /// The LOCALPLAYER ID always counts as local. Otherwise a non-zero user ID must equal the
        /// local user ID, so a user ID of 0 on its own never matches.
        /// </summary>
        public static bool IsLocalPlayer(ulong userID, PlayerID playerID)
        {
            return playerID == PlayerID.LOCALPLAYER || (userID != 0 && userID == GameFacade.GetLocalPlayerUserID());
        }

        public bool IsLocalPlayer()
        {
            return IsLocalPlayer(m_UserID, m_PlayerID);
        }

        public override bool IsLocalTeam()
        {
            return TeamID == GameFacade.LocalTeamID();
        }

        public Vector3 GetTargetDirection()
        {
            return m_PhysXData.MovingDirection;
        }

        public Vector3 GetVelocity()
        {
            return m_PhysXData.Velocity;
        }

        public EPhysXState GetPhysXState()
        {
            return m_PhysXData.PhysXState;
        }

        public bool IsCrouching()
        {
            return m_PhysXData.IsCrouching;
        }

        #endregion

        #region Animation
        private PlayerTaskInfo mTaskInfo = new PlayerTaskInfo();

        /// <summary>
        /// Repeat calls while dead do nothing. It stops firing and boredom, plays Die1 or Die2 (the
        /// int Random.Range excludes 3), cancels any building being carried and schedules the
        /// return to the farm.
        /// </summary>
        public void Dead()
        {
            if (m_IsDead)
            {
                return;
            }
            IsFiring = false;
            IsNeedBored = false;
            int actIdx = UnityEngine.Random.Range(1, 3); // 1-2
            PlayAnimation("Die" + actIdx, 1f);
            m_bBtnEnableReset = true;
            m_IsDead = true;

            CancelBuildingPickup();

            StartCoroutine(BackToFarmOnDead());
        }

        /// <summary>
        /// After the configured delay, asks each ExploreSceneTrigger in the scene to go back to the
        /// farm and stops at the first one that accepts.
        /// </summary>
        IEnumerator BackToFarmOnDead()
        {
            float sec = GameFacade.GetGameConfig().RespawnInFarmDelaySeconds;
            yield return new WaitForSeconds(sec);
            ExploreSceneTrigger[] triggers = FindObjectsOfType<ExploreSceneTrigger>();
            foreach (var t in triggers)
            {
                if (t.GoBackToFarm())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Restores full HP, visibility, the idle animation and walking physics at the given
        /// position, and records the respawn game time. The controller is enabled again before
        /// respawn listeners are notified.
        /// </summary>
        public virtual void OnRespawn(uint tickCount, Vector3 InPosition)
        {
            m_IsDead = false;

            CurHP = MaxHP;

            SetVisible(true);

            PlayAnimation("Idle", 1f);
            IsNeedBored = true;

            CachedTransform.position = InPosition;
			
			m_RespawnTime = GameFacade.CurrentGameSimulationTimer().GameTime;
			
            m_AnimComponent.SetAnimationSpeed(1f);

            PlayRespawnSound();

            m_PhysXData.PhysXState = EPhysXState.Walking;
            m_CharacterController.enabled = true;

            this.InvokeEvent(AttackableEventType.OnRespawn);

            BSLog.GeneralWarning("Player.OnRespawn");
        }


        /// <summary>
        /// Only the local player reads input.
        /// </summary>
        public void UpdateController(float gameTime, float deltaTime)
        {
            if (!this.IsLocalPlayer())
            {
                return;
            }
            m_UserControl.Update(gameTime, deltaTime);
        }

        public bool IsInTrigger()
        {
            return false;
        }

        public SolneZa.UserControlHandler GetUserControlHandler()
        {
            return m_UserControl;
        }

        #endregion

        /// <summary>
        /// While dead, fixed updates apply gravity only.
        /// </summary>
        public override void OnFixedUpdate(float gameTime, float deltaTime)
        {
            if (m_IsDead)
            {
                SimDead(gameTime, deltaTime);
            }
        }

        /// <summary>
        /// Clears last frame's output request, then runs the AI tree: Update when Evaluate passes,
        /// Transition otherwise. UpdateBehavior reads the output request afterwards, so the AI must
        /// run before behaviour each frame.
        /// </summary>
        public override void UpdateAI(float gameTime, float deltaTime)
        {
            if (m_IsDead)
            {
                return;
            }

            m_AIWorkingData.OutputRequest = null;
            m_AIWorkingData.GameTime = gameTime;
            m_AIWorkingData.DeltaTime = deltaTime;

            if (m_AITree.Evaluate(m_AIWorkingData))
            {
                m_AITree.Update(m_AIWorkingData);
            }
            else
            {
                m_AITree.Transition(m_AIWorkingData);
            }
        }

        /// <summary>
        /// Feeds the AI request into the behaviour tree, then services a queued action. A queued
        /// action interrupts the current one once it is interruptable, and waits while the current
        /// action is started, cooling down or queueing. Once nothing is running, it starts only if
        /// the focused target still matches; otherwise it is discarded.
        /// </summary>
        public virtual void UpdateBehavior(float gameTime, float deltaTime)
        {
            m_BevWorkingData.TargetRequest = m_AIWorkingData.OutputRequest;
            m_BevWorkingData.GameTime = gameTime;
            m_BevWorkingData.DeltaTime = deltaTime;

            if (m_BevTree.Evaluate(m_BevWorkingData))
            {
                m_BevTree.Update(m_BevWorkingData);
            }
            else
            {
                m_BevTree.Transition(m_BevWorkingData);
            }

            if (mActionQueue != EFireType.None)
            {
                if (mActionAnimStage == EActionAnimStage.EInterruptable)
                {
                    BSLog.GeneralLog("[Action]Interrupt current action!");
                    InterruptActionAnim();
                }
                else if (mActionAnimStage == EActionAnimStage.ENone)
                {
                    if (CheckActionQueueValidation())
                    {
                        BSLog.GeneralLog("[Action]Start a queued action!");
                        // The queue is cleared before StartFire runs. StopCharging ends any charge
                        // for that fire type first, and the lift charge resets after the new
                        // action has started.
                        EFireType fireType = mActionQueue;
                        mActionQueue = EFireType.None;
                        StopCharging(fireType);
                        StartFire(fireType);
                        ResetLiftingCharge();
                    }
                    else
                    {
                        mActionQueue = EFireType.None;
                    }
                }
            }
        }

        /// <summary>
        /// Dead players only fall and flying players are not simulated. A running move command
        /// takes over movement for as long as TickCommand returns true.
        /// </summary>
        public virtual void UpdateKinematics(float gameTime, float deltaTime)
        {
            if (m_IsDead)
            {
                SimDead(gameTime, deltaTime);
                return;
            }

            if (m_IsFlying)
            {
                return;
            }

            if (mCommandJob != null)
            {
                if (TickCommand())
                    return;
            }

            switch (m_PhysXData.PhysXState)
            {
                case EPhysXState.Walking:
                    SimWalking(gameTime, deltaTime);
                    break;
                case EPhysXState.Flying:
                    break;
            }
        }

        /// <summary>
        /// Local-only work: tips, use charging, lift charging, grid tracking (which also refreshes
        /// focus and indicators) and occluder fading. Trail smoke updates for every player.
        /// </summary>
        public virtual void PostUpdate(float gameTime, float deltaTime)
        {
            if (this.IsLocalPlayer())
            {
                UpdateTipInfoProviders(deltaTime);
                UpdateUseCharging(deltaTime);
                UpdateLiftingCharge(deltaTime);
                UpdateMatchGrid();
                UpdateFadeOccluder();
            }

            UpdateTrailSmoke(gameTime);
        }

        /// <summary>
        /// Rotation is locked while a box is being lift-charged.
        /// </summary>
        public bool FixPlayerRotation
        {
            get
            {
                if (BoxToRaise != null)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Every write dispatches STALL_SHOW_END, even when the value does not change.
        /// </summary>
        public bool IsStallOwner
        {
            set 
            { 
                isStallOwner = value;
                GameFacade.CurrentGameEventDispatcher().DispatchEvent (EventID.STALL_SHOW_END, new object[]{});
            }

            get { return isStallOwner; }
        }

        /// <summary>
        /// Starts from the configured factor. Charging a tool use cuts it to 60%, lift charging
        /// stops movement, and a stall owner inside the big market cannot move. Example: factor 1.0
        /// while charging with a tool gives 0.6.
        /// </summary>
        public float SpeedFactor()
        {
            ToolEntity toolEntity = GetInventory().GetCurrentSelectItemBase() as ToolEntity;
            float speedFactor = GameConfig.PlayerSpeedFactor;
            if (toolEntity != null && IsUseCharging)
            {
                speedFactor *= 0.6f;
            }
            else if (BoxToRaise != null)
            {
                speedFactor = 0f;
            }
            if (IsStallOwner && FarmManager.instance.IsInBigMarket())
                speedFactor = 0;
            return speedFactor;
        }

        /// <summary>
        /// One walking step: turn toward the input direction at a capped angular speed, slow down
        /// by the turn angle, and move the controller with optional wall sliding. Moves into
        /// non-walkable grid cells are undone or turned into slides, and falling starts when the
        /// player is airborne over a long drop.
        /// </summary>
        private void SimWalking(float gameTime, float deltaTime)
        {
            Vector3 vDirection = Forward;
            float hSpeed = 0;
            if (!MathUnity.IsZero(m_PhysXData.MovingDirection.sqrMagnitude))
            {
                float angle = MathUnity.AngleBetween2DWithSign(vDirection, m_PhysXData.MovingDirection);
                float deltaAngle = m_Attributes.GetFreeMoveAngularSpeed() * deltaTime;

                // If the rest of the turn fits in this frame's allowance, the player faces the
                // input directly; otherwise it turns by the allowance. Example: a rate of 360 per
                // second and a 0.02 s frame allow 7.2 degrees, so a 30 degree turn advances 7.2
                // degrees now.
                if (Mathf.Abs(angle) < deltaAngle)
                {
                    vDirection = m_PhysXData.MovingDirection;
                }
                else
                {
                    vDirection = MathUnity.RotateVectorAroundY(vDirection, deltaAngle * MathUnity.GetSign(angle));
                }

                // 移动速度根据转向角度做减缓
                hSpeed = Mathf.Lerp(m_PhysXData.HSpeed, 0, Mathf.Abs(angle) / 180f);
                // Example: HSpeed 4 with a 90 degree turn gives hSpeed 2, and a 180 degree turn
                // gives 0. Velocity follows the input direction, not the current facing.
                m_PhysXData.Velocity = m_PhysXData.MovingDirection * hSpeed;
            }
            else
            {
                m_PhysXData.Velocity = Vector3.zero;
            }

            // The first step with real speed enables trigger activation, and it stays enabled
            // after that.
            if (!mCanActivateTrigger && hSpeed > 0)
            {
                mCanActivateTrigger = true;
            }

            Vector2 velocity2D = new Vector2(m_PhysXData.Velocity.x, m_PhysXData.Velocity.z);

            m_AnimComponent.SetSpeed(hSpeed);

            // Going idle arms the bored timer once. Moving, or turning boredom off, disarms it and
            // stops the bored animation.
            if (hSpeed == 0&& !_isBoredInvokeTimeStart && _isNeedBored)
            {
                _isBoredInvokeTimeStart = true;
                _currtBoredRepeatCount = 0;
                _isBoredAnimStart = false;
            }
            else if ((hSpeed > 0) || !_isNeedBored)
            {
                if (_isBoredInvokeTimeStart)
                {
                    _isBoredInvokeTimeStart = false;
                    m_AnimComponent.StopBored();
                }
            }

            // While an action plays, a pending tweak slides the player toward the cell center at
            // sTweakSpeed until the distance or the time runs out. Example: speed 2 and a 0.02 s
            // frame move 0.04 per frame, so a 0.15 tweak takes four frames.
            if (IsFiring)
            {
                // 攻击或使用时移动微调整
                if (mTweakTime > 0)
                {
                    float dist = Mathf.Min(sTweakSpeed * deltaTime, mTweakDist);
                    Position += dist * mTweakDir;
                    mTweakDist -= dist;
                    mTweakAccTime += deltaTime;
                    if (mTweakDist <= 0 || mTweakAccTime >= mTweakTime)
                    {
                        mTweakTime = 0;
                    }
                }

                // During cooldown the player neither turns nor moves this frame.
                if (mActionAnimStage == EActionAnimStage.ECD)
                {
                    return;
                }

                // Moving faster than 0.02 cancels an action that is not in cooldown.
                if (hSpeed > 0.02f)
                {
                    InterruptActionAnim();
                }
            }

            Forward = vDirection;

            Vector3 vCurrentPos = Position;
            MatchGrid.Cell lastStandingCell = StandingCell;
            StandingCell = null;

            Vector3 vMovement = m_PhysXData.Velocity * deltaTime;
            // The window brackets the Move because the controller raises OnControllerColliderHit
            // during Move; only this step's wall contact is recorded.
            m_MCInfo.Start(CachedTransform.position);
            Vector3 intendedMovement = vMovement;
            vMovement.y -= 0.1f; // 保证角色一定和地面接触，否则IsGrounded会出错
            m_CharacterController.Move(vMovement);

            // Wall sliding: if the move hit a near-vertical surface and was not aimed within 5
            // degrees of straight into it, the lost distance is spent along the wall. Example:
            // intended 0.1 and moved 0.04 give 0.06 more along the wall tangent, taken on the side
            // the movement points to. The player also turns to face that tangent.
            if (m_MCInfo.enabled && m_MCInfo.hit != null && !IsBlindPlayer() && Vector3.Angle(-m_MCInfo.hit.normal, intendedMovement) > 5f)
            {
                Vector3 passed = CachedTransform.position - m_MCInfo.startPosition;
                Vector3 normal = Vector3.Cross(m_MCInfo.hit.normal, Vector3.up);
                float diff = intendedMovement.magnitude - passed.magnitude;

                Vector3 fn = normal.normalized;
                if (Vector3.Dot(fn, intendedMovement) < 0f) fn *= -1f;
                normal = fn * diff;

                Forward = fn;

                m_CharacterController.Move(normal);
            }

            m_MCInfo.Finish();

            // Grid rule: the player must not end in a non-walkable cell. Entering one from another
            // cell first tries a slide along one axis. If the slide still ends blocked, or no axis
            // fits, position and standing cell are restored.
            if (CurrentMatchGrid != null)
            {
                StandingCell = CurrentMatchGrid.GetCellByPosition(Position);
                if (lastStandingCell != StandingCell && StandingCell != null && StandingCell.CanWalk() == false)
                {
                    Vector3 vSlideUnit = GetSlideDir(lastStandingCell, vCurrentPos, vMovement);

                    if (vSlideUnit != Vector3.zero)
                    {
                        Vector3 vMove;
                        // Projection keeps only the part of the move along the slide axis.
                        // Example: a move of (0.03, 0, 0.04) with slide axis right gives (0.03, 0,
                        // 0).
                        vMove = Vector3.Dot(vSlideUnit, vMovement) * vSlideUnit;
                        Position = vCurrentPos;
                        m_CharacterController.Move(vMove);
                        StandingCell = CurrentMatchGrid.GetCellByPosition(Position);
                        if (StandingCell.CanWalk() == false)
                        {
                            Position = vCurrentPos;
                            StandingCell = lastStandingCell;
                        }
                    }
                    else
                    {
                        Position = vCurrentPos;
                        StandingCell = lastStandingCell;
                    }
                }
            }

            // When airborne, a sphere trace down from mid-height looks for ground. No ground, or a
            // drop higher than the attribute's high-falling height, starts the falling animation.
            if (m_CharacterController.isGrounded == false)
            {
                m_PhysXData.IsCrouching = false;
                Vector3 vHitPos = Vector3.zero;
                Vector3 vBegin = Position;
                vBegin.y += m_CharacterController.height * 0.5f;
                if (false == PhysicsUtil.SphereCheck(vBegin, vBegin + Vector3.down * 1000, m_CharacterController.radius, PhysicsUtil.TraceFlag_GroundLike, ref vHitPos) || Position.y - vHitPos.y > m_Attributes.GetHighFallingHeight())
                {
                    m_AnimComponent.Falling();
                }
            }
        }

        // 尝试绕过网格某轴移动
        Vector3 GetSlideDir(MatchGrid.Cell cell, Vector3 vOut, Vector3 motion)
        {
            // Neighbours are checked only in the directions the motion has, so zero motion on an
            // axis leaves that neighbour null. A blocked Z neighbour with an open or unchecked X
            // neighbour gives a slide along X; the mirror case gives a slide along Z.
            MatchGrid.Cell sideCellX = null;
            MatchGrid.Cell sideCellZ = null;

            if (motion.x > 0)
                sideCellX = CurrentMatchGrid.GetCellWithGridCoord(cell.x + 1, cell.z);
            else if (motion.x < 0)
                sideCellX = CurrentMatchGrid.GetCellWithGridCoord(cell.x - 1, cell.z);

            if (motion.z > 0)
                sideCellZ = CurrentMatchGrid.GetCellWithGridCoord(cell.x, cell.z + 1);
            else if (motion.z < 0)
                sideCellZ = CurrentMatchGrid.GetCellWithGridCoord(cell.x, cell.z - 1);

            if (sideCellZ != null && sideCellZ.CanWalk() == false)
            {
                if (sideCellX == null || sideCellX.CanWalk() == true)
                {
                    return Vector3.right;
                }
            }

            if (sideCellX != null && sideCellX.CanWalk() == false)
            {
                if (sideCellZ == null || sideCellZ.CanWalk() == true)
                {
                    return Vector3.forward;
                }
            }

            // When both neighbours are blocked, the axis whose blocking cell lies closer across it
            // wins. Example: player z 2.9 and X-neighbour center z 3.0 (gap 0.1), player x 1.2 and
            // Z-neighbour center x 1.5 (gap 0.3) give a slide along X. Vector3.zero means no slide
            // is possible.
            if (sideCellX != null && sideCellX.CanWalk() == false && sideCellZ != null && sideCellZ.CanWalk() == false)
            {
                Vector3 xCellCenter = CurrentMatchGrid.GetCellCenter(sideCellX);
                Vector3 zCellCenter = CurrentMatchGrid.GetCellCenter(sideCellZ);
                if (Mathf.Abs(vOut.z - xCellCenter.z) < Mathf.Abs(vOut.x - zCellCenter.x))
                    return Vector3.right;
                else
                    return Vector3.forward;
            }
            return Vector3.zero;
        }

        void StartBoredAnim()
        {
        }

        public virtual void PlayBoredAnim(int idx)
        {
            m_AnimComponent.PlayBoredAnim(idx);
        }

        #region Idle Bored Anim

        private bool IsNeedBored
        {
            get { return _isNeedBored; }
            set { _isNeedBored = value; }
        }

        #endregion

        #region Sim Dead

        /// <summary>
        /// Dead players only fall under gravity, and only while the controller is enabled.
        /// </summary>
        private void SimDead(float gameTime, float deltaTime)
        {
            Vector3 vMovement = new Vector3(0, PhysicsUtil.GRAVITY * deltaTime, 0);
            if (m_CharacterController.enabled)
            {
                m_CharacterController.Move(vMovement);
            }
        }

        #endregion

        #region Behavior

        /// <summary>
        /// Returns 0 when the selected item is not a tool.
        /// </summary>
        public int GetToolDamage()
        {
            ToolEntity toolEntity = mInventory.GetCurrentSelectItemBase() as ToolEntity;
            if (toolEntity == null)
            {
                return 0;
            }
            return toolEntity.GetDamage();
        }

        #endregion

        private bool mIsInvincible = false;

        public bool ToggleInvincible()
        {
            mIsInvincible = !mIsInvincible;
            return mIsInvincible;
        }

        /// <summary>
        /// Positive hits do nothing while invincible and otherwise lose one point, so a 1-point hit
        /// does nothing and 5 becomes 4. Zero and negative values pass unchanged; negative values
        /// raise HP, clamped to MaxHP. Reaching 0 HP calls Dead, which ignores repeat calls.
        /// </summary>
        public override void TakeDamage(int damage)
        {
            if (damage > 0 && mIsInvincible)
            {
                return;
            }
            if (damage > 0)
            {
                --damage;
                if (damage <= 0)
                {
                    return;
                }
            }

            if (damage != 0)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT_REMOTE, new object[] { Position, damage });
            }

            CurHP = Mathf.Clamp(CurHP - damage, 0, MaxHP);

            if (CurHP == 0)
            {
                Dead();
            }

            if (damage > 0)
            {
                OnTakeDamage(damage);
            }
        }

        public virtual void OnCauseDamage(float damage)
        {
        }

        /// <summary>
        /// Only the local player's camera plays the damage effect.
        /// </summary>
        public virtual void OnTakeDamage(float damage)
        {
            if (this.IsLocalPlayer())
            {
                MyFollowCamera.PlayScreenEffect(EScreenEffect.OnDamaged);
            }
        }

        /// <summary>
        /// A queued action is valid when the first action had no target, or when the focused cell
        /// still holds the target that action started on.
        /// </summary>
        bool CheckActionQueueValidation()
        {
            bool queueVal = true;
            if (mLastActionTargetID != InteractEntity.InvalidID)
            {
                if (mFocusedCell.InteractID != mLastActionTargetID)
                {
                    queueVal = false;
                }
            }
            return queueVal;
        }

        /// <summary>
        /// Use with a fishing pole selected becomes Fishing; every other combination passes through
        /// unchanged.
        /// </summary>
        EFireType UpdateFireType(EFireType fireType)
        {
            ToolEntity item = GetInventory().GetCurrentSelectItemBase() as ToolEntity;
            if (item != null && item.GetData().ToolType == EToolType.ETool_FishPole && fireType == EFireType.Use)
            {
                return EFireType.Fishing;
            }
            return fireType;
        }

        #region Use Item Charge
        /// <summary>
        /// Seconds a use charge has been held, plus the start offset. Any value above zero means
        /// charging, which is why StartCharging seeds it with 0.001.
        /// </summary>
        private float mUseChargeTimeAccumulator;
        public bool IsUseCharging { get { return mUseChargeTimeAccumulator > 0; } }
        /// <summary>
        /// -1 means no level reached. GetUseChargeLevel adds one, so the reported level stays 0
        /// until the first threshold is passed.
        /// </summary>
        int mUseChargeLevelInternal = -1;
        public int GetUseChargeLevel()
        {
            return mUseChargeLevelInternal + 1;
        }

        /// <summary>
        /// Also zeroes the animator's ChargeID and sends level 0, so others see the reset.
        /// </summary>
        public void ClearUseChargeLevel()
        {
            mUseChargeLevelInternal = -1;
            m_AnimComponent.GetAnimator().SetInteger("ChargeID", 0);
            SendUseChargeLevel();
        }

        public float UseChargeValue { get { return mUseChargeTimeAccumulator; } }

        /// <summary>
        /// Sent reliable and sequenced, so level changes arrive in order.
        /// </summary>
        void SendUseChargeLevel()
        {
            message.C2S_RUDP_Charge_Level req = new message.C2S_RUDP_Charge_Level();
            req.Level = (byte)GetUseChargeLevel();
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_TOOL_CHARGE_LEVEL, req, (int)message.ChannelType.ReliableSequenced);
        }
        #endregion

        #region StartStopFire
        /// <summary>
        /// True between a press that StartCharging accepts and the matching StopCharging.
        /// TryStartFire skips its trigger checks while it is set.
        /// </summary>
        bool IsChargingPressed { get; set; }

        /// <summary>
        /// Set when a press started a tutorial instead of an action. The next TryStartFire is
        /// swallowed and clears it.
        /// </summary>
        bool TriggeredUseTutorial { get; set; }

        public bool IsChargingStarted { get; set; }

        //按下
        public void StartCharging(EFireType fireType)
        {
            // Press handler, for the farm owner only. A trigger box or button trigger bound to
            // this fire type takes the press without starting anything, and the fishing tutorial
            // can consume it. A press during cooldown is ignored, and a press during the queue or
            // interruptable stage ends the current action first.
            if (!FarmManager.instance.IsFarmOwner(this))
            {
                return;
            }
            if (CheckTriggerBox(fireType) != null)
                return;
            if (CheckTriggers(fireType) != null)
                return;

            fireType = UpdateFireType(fireType);

            if (CheckTutorial(fireType)) return;

            if (this.mActionAnimStage == EActionAnimStage.ECD)
            {
                return;
            }

            if (this.mActionAnimStage >= EActionAnimStage.EQueue)
            {
                InterruptActionAnim();
            }

            IsChargingPressed = true;
            IsChargingStarted = false;

            mLastOperatedCell = null;

            switch (fireType)
            {
                // Fishing starts on the press, only from None or Struggling and only when nothing
                // special is held.
                case EFireType.Fishing:
                    if (!mHoldGroup.IsHoldingSpecial())
                    {
                        if (m_FishingState == EFishingState.None || m_FishingState == EFishingState.Struggling)
                        {
                            StartFire(fireType);
                        }
                    }
                    break;
                case EFireType.Use:
                    // Use charging starts only for chargeable items, and the inventory HUD stays
                    // locked until release.
                    ItemDataBase chargeDefData = GetChargeDefItemDataBase();
                    if (chargeDefData != null && chargeDefData.CanCharge)
                    {
                        mUseChargeTimeAccumulator = 0.001f;
                        GameFacade.DispatchEvent(EventID.USE_CHARGE_START, new object[] { chargeDefData });
                        SendUseChargeLevel();

                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK, new object[] { HUDParts.Inventory, EHudPartState.Disable });
                    }
                    break;
                // With no pickup targeted, DropPick starts lift charging on a focused box that can
                // be collected and has a positive raise difficulty. Holding something blocks this,
                // unless it is furniture whose selected item is foldable.
                case EFireType.DropPick:
                    if (TargetPickup == null)
                    {
                        if (mHoldGroup.IsHolding)
                        {
                            if (mHoldGroup.IsHoldingFurniture())
                            {
                                ItemEntity item = mInventory.GetCurrentSelectItem();
                                if (item != null && !item.IsFoldable())
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        BoxElement boxToRaise = GetFocusingBoxElement();
                        ItemBase selectedItem = mInventory.GetCurrentSelectItemBase();
                        if (boxToRaise != null && boxToRaise.CanCollect(this, selectedItem, true) && boxToRaise.GetRaiseDifficulty() > 0)
                        {
                            this.StartLiftingCharge(boxToRaise);

                            SendLiftChargeLevel(1);

                            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK, new object[] { HUDParts.Inventory, EHudPartState.Disable });
                        }
                    }
                    break;
            }

        }

        //放开
        public void StopCharging(EFireType fireType)
        {
            // Release handler; it does nothing unless a press was accepted. Use clears the charge
            // time and the charge effect and unlocks the inventory HUD. DropPick leaves the crouch
            // pose and sends lift level 0. The use charge level is kept until ClearUseChargeLevel.
            if (!IsChargingPressed)
            {
                return;
            }
            IsChargingPressed = false;
            switch (fireType)
            {
                case EFireType.Use:
                    ItemDataBase chargeDefData = GetChargeDefItemDataBase();
                    if (chargeDefData != null && chargeDefData.CanCharge)
                    {
                        mUseChargeTimeAccumulator = 0;
                        ToggleChargeUpdate(false);
                        GameFacade.DispatchEvent(EventID.USE_CHARGE_STOP);
                        SendUseChargeLevel();
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK, new object[] { HUDParts.Inventory, EHudPartState.Enable });
                    }
                    break;
                case EFireType.DropPick:
                    m_AnimComponent.GetAnimator().SetBool("Crouch", false);
                    SendLiftChargeLevel(0);
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK, new object[] { HUDParts.Inventory, EHudPartState.Enable });
                    break;
            }
        }

        /// <summary>
        /// Seeds share one charge definition, the SeedChargeDefItemID item, when that item exists;
        /// otherwise they fall back to their own data. Skill books never charge, other items use
        /// their own data, and the result is null when nothing is selected.
        /// </summary>
        public ItemDataBase GetChargeDefItemDataBase()
        {
            ItemBase item = this.GetInventory().GetCurrentSelectItemBase();
            if(item != null)
            {
                if(item.GetItemType() == EItemType.EItem_Seed)
                {
                    ItemData itemData = ConfigDataManager.instance.GetDataItemById<ItemData>(SeedChargeDefItemID);
                    if(itemData != null)
                        return itemData;
                } else if(item.GetItemType() == EItemType.EItem_SkillBook)
                {
                    return null;
                }
            }

            if (item != null) return item.GetDataBase();
            return null;
        }
        #endregion

        /// <summary>
        /// Stage of the action now playing. StartCharging, TryStartFire and UpdateBehavior compare
        /// stages by value, so the enum order matters.
        /// </summary>
        protected EActionAnimStage mActionAnimStage = EActionAnimStage.ENone;
        protected EActionType mActionType = EActionType.None;
        protected EFireType mActionQueue = EFireType.None;
        /// <summary>
        /// False from StartFire until the animation's affect event runs. StopFire applies the
        /// effect itself if the event never ran.
        /// </summary>
        private bool mAnimAffected = true;

        /// <summary>
        /// Interact ID of the focused target when the current action began; used to check queued
        /// actions.
        /// </summary>
        ushort mLastActionTargetID = InteractEntity.InvalidID;

        #region Update Charging

        /// <summary>
        /// Cap on lift charge time, set from CharMaxRaiseDifficulty for the character level.
        /// </summary>
        float mMaxRaiseDifficulty = 0;

        /// <summary>
        /// Per-frame use charging. While the fishing rod swings, it only plays the level-up effect
        /// on the frame casting time crosses max minus min charge time (2 - 0.2 = 1.8 s).
        /// Otherwise, while charging outside cooldown, it starts the charge pose after
        /// chargeStartTime and adds time, capped at the item's max plus that offset. It then climbs
        /// past every threshold reached this frame.
        /// </summary>
        void UpdateUseCharging(float deltaTime)
        {
            if (mActionType == EActionType.Fishing && m_FishingState == EFishingState.Swing)
            {
                float casting = GameFacade.CurrentGameSimulationTimer().GameTime - m_FishingStartTime;
                if (casting <= m_MaxChargeTime - m_MinChargeTime &&
                    casting + deltaTime >= m_MaxChargeTime - m_MinChargeTime)
                {
                    PlayChargeLevelUpEfx();
                }

                return;
            }

            if (mActionAnimStage == EActionAnimStage.ECD)
            {
                return;
            }

            ItemBase selItem = this.GetInventory().GetCurrentSelectItemBase();
            ItemDataBase chargeDefData = GetChargeDefItemDataBase();

            if (selItem != null && chargeDefData != null && IsUseCharging)
            {
                // Crossing chargeStartTime (0.15 s) on this frame starts the visible charge, so
                // shorter presses never show it.
                if (mUseChargeTimeAccumulator <= chargeStartTime && mUseChargeTimeAccumulator + deltaTime > chargeStartTime)
                {
                    if (selItem.GetItemType() == EItemType.EItem_Tool)
                    {
                        m_AnimComponent.PlayAnimation("Charge", false);
                    }
                    ToggleChargeUpdate(true);
                    IsChargingStarted = true;
                }

                mUseChargeTimeAccumulator = Mathf.Min(mUseChargeTimeAccumulator + deltaTime, chargeDefData.GetChargeMax() + chargeStartTime);
                if (mUseChargeTimeAccumulator > chargeStartTime)
                {
                    int oldUseChargeLevelInternal = mUseChargeLevelInternal;
                    float[] chargeTimes = chargeDefData.GetChargeTimes();
                    // Levels can rise more than one step in a frame. Example: thresholds {0.5,
                    // 1.0} and an accumulator of 1.2 raise the internal level from -1 to 1, so
                    // GetUseChargeLevel returns 2. The level-up effect plays once for each step.
                    while (true)
                    {
                        int newLevel = mUseChargeLevelInternal + 1;
                        if (newLevel >= chargeTimes.Length)
                        {
                            break;
                        }
                        if (mUseChargeTimeAccumulator < chargeTimes[newLevel])
                        {
                            break;
                        }

                        mUseChargeLevelInternal = newLevel;
                        PlayChargeLevelUpEfx();
                    }

                    // The animator, listeners and network are updated only when the level changed.
                    if (oldUseChargeLevelInternal != mUseChargeLevelInternal)
                    {
                        if (selItem.GetItemType() == EItemType.EItem_Tool)
                        {
                            m_AnimComponent.GetAnimator().SetInteger("ChargeID", GetUseChargeLevel());
                        }

                        GameFacade.DispatchEvent(EventID.USE_CHARGE_STATUS, new object[] { this });

                        SendUseChargeLevel();
                    }
                }
            }
        }
        #endregion

        #region StartFire

        /// <summary>
        /// Release handler for the local player. A swallowed tutorial release, a carried building
        /// on Use, a trigger box or a button trigger can consume the input. Otherwise charging
        /// stops, and the action starts, is queued, or is dropped. It is dropped during cooldown or
        /// when something is already queued, and queued during the queue or interruptable stages if
        /// the target is unchanged.
        /// </summary>
        public void TryStartFire(EFireType fireType = EFireType.None, float chargeDuration = 0.0f)
        {

            if (!this.IsLocalPlayer())
            {
                return;
            }

            if (TriggeredUseTutorial)
            {
                TriggeredUseTutorial = false;
                return;
            }

            if (fireType == EFireType.Use && CancelBuildingPickup())
            {
                return;
            }

            if (!IsChargingPressed)
            {
                var triggerboxDone = CheckAndActiveTriggerBox(fireType);
                if (triggerboxDone)
                {
                    return;
                }

                var triggerDone = CheckAndActivateTriggers(fireType);
                if (triggerDone)
                {
                    return;
                }
            }

            StopCharging(fireType);

            if (mActionAnimStage == EActionAnimStage.ECD || mActionQueue != EFireType.None)
            {
                BSLog.GeneralLog("[Action]Abandon an action. FireTypeInQueue: " + mActionQueue);
                return;
            }

            if (mActionAnimStage >= EActionAnimStage.EQueue && CheckActionQueueValidation())
            {
                mActionQueue = fireType;
                return;
            }

            // A fishing release is refused for non-owners and does nothing in None or Struggling,
            // because those states started their action on the press.
            fireType = UpdateFireType(fireType);
            if (fireType == EFireType.Fishing)
            {
                if (!FarmManager.instance.IsFarmOwner(this))
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_FISHING") });
                    return;
                }
                if (m_FishingState == EFishingState.None || m_FishingState == EFishingState.Struggling)
                {
                    return;
                }
            }

            StartFire(fireType, chargeDuration);
            ResetLiftingCharge();
        }

        /// <summary>
        /// Starts one action if none is running. It records the target, resets the idle time and
        /// marks the effect as pending. If the chosen handler refuses, firing and the pending flag
        /// are rolled back so the next input can try again.
        /// </summary>
        public virtual void StartFire(EFireType fireType = EFireType.None, float chargeDuration = 0.0f)
        {
            if (IsFiring == false && fireType != EFireType.None)
            {
                IsFiring = true;
                mLastActionTargetID = mFocusedCell.InteractID;
                mIdleTime = 0;
                mAnimAffected = false;

                if (fireType == EFireType.DropPick)
                {
                    if (!DropOrPickup())
                    {
                        IsFiring = false;
                        mAnimAffected = true;
                    }
                }
                else if (fireType == EFireType.Use)
                {
                    bool actionStarted = false;
                    ItemBase item = mInventory.GetCurrentSelectItemBase();
                    if (item != null)
                    {
                        InteractEntity content = GetFocusingBoxContent();
                        // With an item selected, a non-tool item on content that accepts free-hand
                        // interaction uses the free hand; otherwise the item itself is used. With
                        // empty hands and nothing held, the free hand acts on the focused cell.
                        if (content != null && content.CanBeInteracted(EInteractType.OnFreeHand) && item.GetItemType() != EItemType.EItem_Tool)
                        {
                            actionStarted = StartFire_UseFreeHand();
                        }
                        else
                        {
                            actionStarted = StartFire_Use();
                        }
                    }
                    else if (!mHoldGroup.IsHolding && mFocusedCell != null)
                    {
                        actionStarted = StartFire_UseFreeHand();
                    }

                    if (!actionStarted)
                    {
                        this.IsFiring = false;
                        mAnimAffected = true;
                    }
                }
                else if (fireType == EFireType.Fishing)
                {
                    // The fishing handlers set IsFiring themselves, so no rollback happens here.
                    StartFire_Fishing(chargeDuration);
                }
            }
        }
        #endregion

        #region Anim

        /// <summary>
        /// PickTime holds the duration, cooldown and queue times at indices 2, 0 and 1.
        /// </summary>
        public void PlayCollectAnimation()
        {
            StartInventoryAnim("Pick", m_HeroData.PickTime[2], m_HeroData.PickTime[0], m_HeroData.PickTime[1], 1f);
        }

        public void PlayPickAnimation()
        {
            StartInventoryAnim("Pick", m_HeroData.PickTime[2], m_HeroData.PickTime[0], m_HeroData.PickTime[1], 1f);
        }

        public void PlayFlapAnimation()
        {
            StartInventoryAnim("Flap", m_HeroData.PickTime[2], m_HeroData.PickTime[0], m_HeroData.PickTime[1]);
        }

        /// <summary>
        /// A far drop sets the animator's drop distance to 1, a near drop to 0.
        /// </summary>
        public void PlayDropAnimation(bool isFar)
        {
            m_AnimComponent.SetDropDist(isFar ? 1.0f : 0f);
            StartInventoryAnim("Drop", m_HeroData.DropTime[2], m_HeroData.DropTime[0], m_HeroData.DropTime[1]);
        }

        public void PlayUseAnimation()
        {
        }
        #endregion

        #region Pickup
        /// <summary>
        /// A non-owner may pick up only items, and only while in the friend zone. Monsters are
        /// never picked up here, items shown on a stall are refused, and a full inventory refuses
        /// items it cannot stack. On success the pick animation starts and the pickup is logged.
        /// </summary>
        public virtual bool StartFire_Pickup()
        {
            // focus on other's furnitures
            if (!FarmManager.instance.IsFarmOwner(this))
            {
                if (TargetPickup != null && TargetPickup.PickupType != EPickupType.EItem)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_ITEM") });
                    return false;
                }
                if (!IsInFriendZone)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_ITEM") });
                    return false;
                }
            }

            if (TargetPickup != null)
            {
                if (TargetPickup.PickupType != EPickupType.EMonster)
                {
                    if (TargetPickup.IsInventoryItemDisplay)
                    {
                        BoxElement displayHolder = mFocusedCell.boxElements[(int)EBoxElementLayer.Normal];
                        FurnitureHolder holder = displayHolder as FurnitureHolder;
                        if (holder != null)
                        {
                            if (holder.IsStall())
                            {
                                return false;
                            }
                        }

                    }
                    if (TargetPickup.PickupType == EPickupType.EItem)
                    {
                        if (mInventory.IsFull())
                        {
                            if (!mInventory.CanFoldItem((int)TargetPickup.ItemID))
                            {
                                // Inventory Is Full!
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_INVENTORY_FULL") });
                                return false;
                            }
                        }
                    }
                    mActionType = EActionType.Pick;
                    this.PlayPickAnimation();

                    if(TargetPickup.PickupType == EPickupType.EItem)
                    {
                        GameEventLogger.LogPickupItem((ushort)TargetPickup.ItemID);
                    } else if(TargetPickup.PickupType == EPickupType.EAnimal)
                    {
                        Animal animal = TargetPickup.GetAnimal();
                        GameEventLogger.LogPickupAnimal(animal.GetInteractEntity().DataID);
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Drop

        /// <summary>
        /// Checks that what is held can go down before the drop animation plays. Feeding troughs
        /// and furniture need the farm owner and every covered cell to accept them; troughs also
        /// respect the house limit. Buildings need every cell to accept. Animals avoid mesh-blocked
        /// cells and buildings, holders or minerals. Plain items avoid buildings, zero-capacity
        /// holders and stalls, and need CanDrop.
        /// </summary>
        public virtual bool StartFire_Drop()
        {
            if (!FarmManager.instance.IsFarmOwner(this) && !IsInFriendZone)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_ITEM") });
                return false;
            }

            bool dropFar = false;

            //holding feeding trough
            if (mHoldGroup.IsHoldingFeedingTrough())
            {
                if (!FarmManager.instance.IsFarmOwner(this))
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_ITEM") });
                    return false;
                }
                // An empty cell list means UpdateIndicators found the shape off the grid.
                if (FocusedCellList.Count <= 0) return false;
                House trueHouse = GetCurrentHouse();
                if (trueHouse != null && !trueHouse.CanDropFeedingTrough())
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_CRIB_MAX") });
                    return false;
                }
                foreach (var cell in FocusedCellList)
                {
                    if (cell == null || !cell.CanDropFurniture(mHoldGroup.HoldingLayer, mHoldGroup.ItemID))
                    {
                        return false;
                    }
                }
            }
            //holding furniture
            else if (mHoldGroup.IsHoldingFurniture())
            {
                if (!FarmManager.instance.IsFarmOwner(this))
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_ITEM") });
                    return false;
                }
                if (FocusedCellList.Count <= 0) return false;
                foreach (var cell in FocusedCellList)
                {
                    if (cell == null || !cell.CanDropFurniture(mHoldGroup.HoldingLayer, mHoldGroup.ItemID))
                    {
                        return false;
                    }
                }
            }
            else if (mHoldGroup.IsHoldingBuilding())
            {
                if (FocusedCellList.Count <= 0) return false;
                HoldEntity holdEntity = mHoldGroup.HoldList[0];
                Building building = holdEntity.GetComponent<Building>();
                foreach (var cell in FocusedCellList)
                {
                    if (cell == null || !cell.CanDropBuilding(building))
                    {
                        return false;
                    }
                }
            }
            else if (mHoldGroup.IsHoldingAnimal())
            {
                // 不能在nogodcell放动物
                if (FocusedCell == null || FocusedCell.isMeshBlock)
                {
                    return false;
                }

                BoxElement collideElement = GetFocusingBoxElement();
                if (collideElement != null && collideElement.Layer == EBoxElementLayer.Normal)
                {
                    if (collideElement.BoxType == EBoxElementType.Building || collideElement.BoxType == EBoxElementType.FurnitureHolder
                        || collideElement.BoxType == EBoxElementType.Mineral)
                    {
                        return false;
                    }
                }

                GameEventLogger.LogDropAnimal(mHoldGroup.GetInteractID());
            }
            else
            {
                if (FocusedCell == null)
                {
                    return false;
                }

                BoxElement collideElement = FocusedCell.boxElements[(int)EBoxElementLayer.Normal];
                if (collideElement != null)
                {
                    if (collideElement.BoxType == EBoxElementType.Building)
                    {
                        return false;
                    }
                    if (collideElement.BoxType == EBoxElementType.FurnitureHolder)
                    {
                        FurnitureHolder h = collideElement as FurnitureHolder;
                        if (h.Capacity == 0 || h.IsStall())
                        {
                            return false;
                        }
                    }
                }

                if (!mInventory.CanDrop())
                {
                    return false;
                }

                // 向前速度启动扔投动画
                if (m_PhysXData.Velocity.sqrMagnitude > 0.01f && FarmManager.instance.IsFarmOwner(this))
                {
                    // Only the owner, moving with squared speed above 0.01 (speed above 0.1),
                    // throws far.
                    dropFar = true;
                }

                GameEventLogger.LogDropItem((ushort)mHoldGroup.ItemID, dropFar);
            }

            mActionType = dropFar ? EActionType.DropFar : EActionType.Drop;
            PlayDropAnimation(dropFar);

            return true;
        }
        #endregion

        #region Collect

        /// <summary>
        /// Collecting a raisable box needs a full lift charge (CanRaise) unless its difficulty is
        /// zero or less, and only for the box being charged. A failed attempt plays LiftFail, with
        /// tips and logging, after at least one second of charging; shorter attempts just reset the
        /// animation.
        /// </summary>
        public virtual bool StartFire_Collect(BoxElement box = null)
        {
            if (BoxToRaise == null || box == BoxToRaise)
            {
                if (box.GetRaiseDifficulty() <= 0 || CanRaise)
                {
                    mActionType = EActionType.Collect;
                    this.PlayCollectAnimation();

                    ResetLiftingCharge();

                    if (box.Content != null)
                    {
                        if (box.BoxType == EBoxElementType.FurnitureHolder)
                        {
                            GameEventLogger.LogPickupFurniture((ushort)box.Content.HarvestItemID, true);
                        }
                        else if (box.BoxType == EBoxElementType.Building)
                        {
                            Building building = box as Building;
                            GameEventLogger.LogPickupBuilding((ushort)building.BuildingDataID, true);
                        }
                    }

                    if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_PickupFurniture_))
                    {
                        FarmManager.instance.SetTutorialDone(ETutorialType.Tutorial_PickupFurniture_);
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_PICKUP_3") });
                    }
                    return true;
                }
                else
                {
                    // failed! should also trigger same anim
                    if (mLiftChargeTimeAccumulator >= 1f)
                    {
                        this.PlayAnimation("LiftFail", 1f);
                        CheckAndShowFailPickupFurnitureTips();

                        if (box.Content != null)
                        {
                            if (box.BoxType == EBoxElementType.FurnitureHolder)
                            {
                                GameEventLogger.LogPickupFurniture((ushort)box.Content.HarvestItemID, false);
                            }
                            else if (box.BoxType == EBoxElementType.Building)
                            {
                                Building building = box as Building;
                                GameEventLogger.LogPickupBuilding((ushort)building.BuildingDataID, false);
                            }
                        }
                    }
                    else
                    {
                        this.ResetAnimation();
                    }
                }
            }
            else
            {
                this.ResetAnimation();
            }
            return false;
        }
        #endregion

        #region Use

        /// <summary>
        /// Succeeds only when the inventory accepts the use, and remembers the focused cell as the
        /// last operated cell.
        /// </summary>
        public virtual bool StartFire_Use()
        {
            if (!mInventory.Use())
            {
                return false;
            }

            mActionType = EActionType.Use;
            mLastOperatedCell = mFocusedCell;

            return true;
        }

        /// <summary>
        /// Tries free-hand action on the focused content first. If that content accepts neither
        /// free-hand nor default interaction, a targeted animal is petted and held still for 0.5
        /// seconds.
        /// </summary>
        public virtual bool StartFire_UseFreeHand()
        {
            bool actionStarted = false;
            InteractEntity entity = GetFocusingBoxContent();
            if (entity != null)
            {
                if (entity.CanBeInteracted(EInteractType.OnFreeHand) || entity.CanBeInteracted(EInteractType.OnDefault))
                {
                    PlayFlapAnimation();
                    mActionType = EActionType.FreeHand;
                    actionStarted = true;
                }
            }

            if (!actionStarted)
            {
                Animal animal = TargetAnimal;
                if (animal != null)
                {
                    actionStarted = true;
                    animal.StandByForAWhile(0.5f);
                    StartInventoryAnim("Fondle", m_HeroData.PickTime[2], m_HeroData.PickTime[0], m_HeroData.PickTime[1]);
                    mActionType = EActionType.FreeHand;
                }
            }
            return actionStarted;
        }

        /// <summary>
        /// Applies the free-hand effect in the same order StartFire_UseFreeHand chose it: focused
        /// content first, then the targeted animal.
        /// </summary>
        public virtual void FreeHandAffect()
        {
            BoxElement boxElement = GetFocusingBoxElement();
            if (boxElement != null && boxElement.Content != null)
            {
                if (boxElement.Content.CanBeInteracted(EInteractType.OnFreeHand) || boxElement.Content.CanBeInteracted(EInteractType.OnDefault))
                {
                    boxElement.OnInteract(EInteractType.OnFreeHand, this);
                    return;
                }
            }

            Animal animal = TargetAnimal;
            if (animal != null)
            {
                animal.GetInteractEntity().OnInteract(EInteractType.OnFreeHand, this);
                return;
            }
            BSLog.GeneralError("[FreeHandAffect]focus cell boxelement should not be null!");
        }
        #endregion

        /// <summary>
        /// Ends the current action: applies a pending effect, finishes an inventory use, clears
        /// firing and returns the stage to none.
        /// </summary>
        public void StopFire()
        {
            if (mAnimAffected == false)
            {
                AnimAffect();
            }

            if (mActionType == EActionType.Use)
            {
                mInventory.UseDone();
            }
            mActionType = EActionType.None;
            IsFiring = false;
            m_AnimComponent.ResetAnimation2();
            mActionAnimStage = EActionAnimStage.ENone;
        }

        public virtual void SwapWeapon(int prevOrNext) { }

        public virtual void ReloadWeapon() { }

        public void OnWeaponReloadStarted()
        {
            m_AnimComponent.SetWeaponReloadStart();
        }
        public void OnWeaponReloadDone()
        {

        }

        void OnAnimatorIK()
        {
            m_AnimComponent.IKRestore();
        }

        /// <summary>
        /// Keeps the capsule standing on the origin by centering it at half its height. A radius of
        /// zero or less leaves the radius unchanged. Example: height 1.6 puts the center at (0,
        /// 0.8, 0).
        /// </summary>
        public virtual void ResizeCapsuleCollider(float height, float radius = -1f)
        {
            if (!MathUnity.IsEqual(height, m_CharacterController.height))
            {
                m_CharacterController.height = height;
                m_CharacterController.center = new Vector3(0, height * 0.5f, 0);
            }

            if (radius > 0 && !MathUnity.IsEqual(radius, m_CharacterController.radius))
            {
                m_CharacterController.radius = radius;
            }
        }

        public virtual Vector3 GetCharacterControllerTopPosition()
        {
            Vector3 pos = Position;
            pos.y += m_CharacterController.height;
            return pos;
        }

        private void OnGUI()
        {
        }

        #region  PRIData

        /// <summary>
        /// Stored as ushort, so the setter keeps only the low 16 bits. A missing pool reads as 0
        /// and drops writes.
        /// </summary>
        public int CurHP
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<ushort>(PRI_DATA_INDEX_CURHP);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<ushort>(PRI_DATA_INDEX_CURHP, (ushort)value);
            }
        }

        public int MaxHP
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<ushort>(PRI_DATA_INDEX_MAXHP);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<ushort>(PRI_DATA_INDEX_MAXHP, (ushort)value);
            }
        }

        public int CurSP
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<ushort>(PRI_DATA_INDEX_CURSP);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<ushort>(PRI_DATA_INDEX_CURSP, (ushort)value);
            }
        }

        public int MaxSP
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<ushort>(PRI_DATA_INDEX_MAXSP);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<ushort>(PRI_DATA_INDEX_MAXSP, (ushort)value);
            }
        }

        /// <summary>
        /// Gold uses int storage, unlike the other stats.
        /// </summary>
        public int Gold
        {
            get { return m_PRIDataPool == null ? 0 : m_PRIDataPool.GetData<int>(PRI_DATA_INDEX_GOLD); }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<int>(PRI_DATA_INDEX_GOLD, value);
            }
        }

        /// <summary>
        /// Byte storage keeps only the low 8 bits, so 256 is stored as 0.
        /// </summary>
        public int Score
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<byte>(PRI_DATA_INDEX_SCORE);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<byte>(PRI_DATA_INDEX_SCORE, (byte)value);
            }
        }

        public int Kill
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<byte>(PRI_DATA_INDEX_KILLS);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<byte>(PRI_DATA_INDEX_KILLS, (byte)value);
            }
        }

        public int CurrentToolChargeLevel
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<byte>(PRI_DATA_INDEX_TOOL_CHARGED_LEVEL);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<byte>(PRI_DATA_INDEX_TOOL_CHARGED_LEVEL, (byte)value);
            }
        }

        public int LiftChargeLevel
        {
            get
            {
                if (m_PRIDataPool == null) return 0;
                return m_PRIDataPool.GetData<byte>(PRI_DATA_INDEX_LIFT_CHARGED_LEVEL);
            }
            set
            {
                if (m_PRIDataPool != null) m_PRIDataPool.SetData<byte>(PRI_DATA_INDEX_LIFT_CHARGED_LEVEL, (byte)value);
            }
        }

        /// <summary>
        /// Tells the base how many replicated slots to allocate.
        /// </summary>
        protected override int GetMaxRepDataCount()
        {
            return POOL_SIZE;
        }

        /// <summary>
        /// Registers every slot with its type and default value, then attaches change handlers.
        /// Slots without a handler (MAXHP, MAXSP) change silently.
        /// </summary>
        protected override void OnUserDefineReplicationInfo()
        {
            base.OnUserDefineReplicationInfo();

            m_PRIDataPool.AddData<ushort>(PRI_DATA_INDEX_CURHP, 100);
            m_PRIDataPool.AddData<ushort>(PRI_DATA_INDEX_MAXHP, 100);
            m_PRIDataPool.AddData<ushort>(PRI_DATA_INDEX_CURSP, 100);
            m_PRIDataPool.AddData<ushort>(PRI_DATA_INDEX_MAXSP, 100);
            m_PRIDataPool.AddData<int>(PRI_DATA_INDEX_GOLD, 0);
            m_PRIDataPool.AddData<byte>(PRI_DATA_INDEX_SCORE, 0);
            m_PRIDataPool.AddData<byte>(PRI_DATA_INDEX_KILLS, 0);
            m_PRIDataPool.AddData<byte>(PRI_DATA_INDEX_TOOL_CHARGED_LEVEL, 0);
            m_PRIDataPool.AddData<byte>(PRI_DATA_INDEX_LIFT_CHARGED_LEVEL, 0);

            m_PRIDataPool.RegisterDataChangedHanlder<ushort>(PRI_DATA_INDEX_CURHP, OnCurHPChanged);
            m_PRIDataPool.RegisterDataChangedHanlder<byte>(PRI_DATA_INDEX_SCORE, OnScoreChanged);
            m_PRIDataPool.RegisterDataChangedHanlder<byte>(PRI_DATA_INDEX_KILLS, OnKillChanged);
            m_PRIDataPool.RegisterDataChangedHanlder<int>(PRI_DATA_INDEX_GOLD, OnGoldChanged);
            m_PRIDataPool.RegisterDataChangedHanlder<byte>(PRI_DATA_INDEX_TOOL_CHARGED_LEVEL, OnToolChargeLevelChanged);
            m_PRIDataPool.RegisterDataChangedHanlder<byte>(PRI_DATA_INDEX_LIFT_CHARGED_LEVEL, OnLiftChargeLevelChanged);

            m_PRIDataPool.RegisterDataChangedHanlder<ushort>(PRI_DATA_INDEX_CURSP, OnCurSPChanged);
        }

        protected virtual void OnScoreChanged(byte oldValue, byte newValue)
        {

        }

        /// <summary>
        /// The delta is old minus new, so damage shows as a positive number: 100 to 80 shows 20.
        /// </summary>
        protected virtual void OnCurHPChanged(ushort oldValue, ushort newValue)
        {
            int deltaVal = oldValue - newValue;
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT_REMOTE, new object[] { Position, deltaVal });
        }

        /// <summary>
        /// SP tips show only for the local player, and only once the server tick has arrived online
        /// or after Init offline, so initial syncing and loading pop no tips. Example: 40 to 55
        /// shows +15; an unchanged value shows nothing.
        /// </summary>
        protected virtual void OnCurSPChanged(ushort oldValue, ushort newValue)
        {
            if (IsLocalHosted)
            {
                if (GameFacade.IsOnlineGame())
                {
                    if (!GameFacade.ServerTickCountArrived())
                    {
                        return;
                    }
                }
                else if (!mInitialized)
                {
                    return;
                }
                int deltaVal = newValue - oldValue;
                if (deltaVal == 0)
                {
                    return;
                }

                SPTip spTip = new SPTip(deltaVal);
                GameFacade.DispatchEvent(EventID.TIP_ACTIVE, new object[] { ETipType.ChangeSP, spTip });
            }
        }

        protected virtual void OnKillChanged(byte oldValue, byte newValue)
        {

        }

        /// <summary>
        /// Runs on every write to the gold slot, including the one in ConsumeGold. Increases also
        /// raise ADD_GOLD with the gain.
        /// </summary>
        protected virtual void OnGoldChanged(int oldValue, int newValue)
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GOLD_WITH_SELF, new object[] { newValue, this });

            if (newValue > oldValue)
            {
                GameFacade.DispatchEvent(EventID.ADD_GOLD, new object[] { (newValue - oldValue) });
            }

            AudioManager.instance.PlayOneShot(ResourceIDDef.SFX_MONEY_CHANGE, 1f);
        }

        /// <summary>
        /// Remote players copy the charge level into their animator; the local player sets ChargeID
        /// itself in UpdateUseCharging.
        /// </summary>
        protected virtual void OnToolChargeLevelChanged(byte oldValue, byte newValue)
        {
            if (!IsLocalHosted)
            {
                m_AnimComponent.GetAnimator().SetInteger("ChargeID", (int)newValue);
            }
        }

        protected virtual void OnLiftChargeLevelChanged(byte oldValue, byte newValue)
        {

        }

        #endregion

        /// <summary>
        /// 空闲状态超过一定时间后，为真
        /// </summary>
        /// <returns></returns>
        public bool IsIdleLong()
        {
            // The threshold is 0.3 seconds since the last StartFire.
            return mIdleTime > 0.3f;
        }

        /// <summary>
        /// Raises 3D tips only when the focused box or the targeted pickup changes, so each shows
        /// once per focus. Minerals get no crop tip, barn animals get the animal tip instead of the
        /// pickup tip, and monsters get neither.
        /// </summary>
        private void UpdateTipInfoProviders(float deltaTime)
        {
            mIdleTime += deltaTime;
            if (mFocusedCell != null)
            {
                BoxElement boxElement = mFocusedCell.boxElement;
                if (boxElement != null && boxElement != mLastFocusedBoxElement)
                {
                    if (boxElement.Content != null)
                    {
                        EInteractEntityType type = boxElement.Content.GetInteractEntityType();
                        if (type != EInteractEntityType.EMineral)
                        {
                            ITipInfoProvider_CropBasic provider = boxElement as ITipInfoProvider_CropBasic;
                            if (provider != null && provider.TipIsValid(ETipType.CropBasic))
                            {
                                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.CropBasic, provider });
                            }
                        }
                    }

                    ITipInfoProvider_FurnitureBasic provider_1 = boxElement as ITipInfoProvider_FurnitureBasic;
                    if (provider_1 != null && provider_1.TipIsValid(ETipType.FurnitureBasic))
                    {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.FurnitureBasic, provider_1 });
                    }
                    ITipInfoProvider_UseTip provider_2 = boxElement as ITipInfoProvider_UseTip;
                    if (provider_2 != null && provider_2.TipIsValid(ETipType.UseTip))
                    {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.UseTip, provider_2 });
                    }
                }

                mLastFocusedBoxElement = boxElement;
            }

            if (TargetPickup != null && TargetPickup != mLastTargetPickup)
            {
                if (!TargetPickup.IsBarnAnimal && !TargetPickup.IsMonster && TargetPickup.TipIsValid(ETipType.Pickup))
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.Pickup, TargetPickup });
                }
                if (TargetPickup.IsBarnAnimal)
                {
                    var animal = TargetPickup.GetAnimal();
                    if (animal.TipIsValid(ETipType.AnimalBasic))
                    {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.AnimalBasic, animal });
                    }
                }
            }
            mLastTargetPickup = TargetPickup;
        }

        /// <summary>
        /// Switches focus and current grid together. The barn tutorials run only on a switch from
        /// an earlier grid into a barn, while the egg tutorial is still new: the egg tutorial if
        /// eggs are carried, the barn tutorial otherwise.
        /// </summary>
        public void UpdateCurrentMatchGrid(MatchGrid grid)
        {
            MatchGrid oldGrid = mFocusedGrid;
            mFocusedGrid = grid;
            CurrentMatchGrid = grid;
            if (oldGrid != null)
            {
                if (CurrentMatchGrid != null && CurrentMatchGrid.MapType == EMapType.Barn)
                {
                    if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_Egg_))
                    {
                        if (GetInventory().ContainsItemOfType(EItemType.EItem_Egg))
                            FarmManager.instance.StartTutorial(ETutorialType.Tutorial_Egg_);
                        else
                            FarmManager.instance.StartTutorial(ETutorialType.Tutorial_Barn_);
                    }
                }
            }
        }

        /// <summary>
        /// Binds to the manager's current grid the first time, then refreshes focus and indicators
        /// each frame while alive.
        /// </summary>
        private void UpdateMatchGrid()
        {
            if (IsDead)
            {
                return;
            }
            if (mFocusedGrid == null)
            {
                TSingleton<MatchGridManager>.instance.SwitchToMatchGrid(TSingleton<MatchGridManager>.instance.CurrentGrid, Position);
                UpdateCurrentMatchGrid(TSingleton<MatchGridManager>.instance.CurrentGrid);
            }

            if (mFocusedGrid != null)
            {
                UpdateIndicators();
            }
        }

        /// <summary>
        /// Unity calls this during CharacterController.Move. A normal with y below 0.1 marks a
        /// near-vertical wall, and it is kept only inside the move window.
        /// </summary>
        void OnControllerColliderHit(ControllerColliderHit hit)
        {
            if (hit.normal.y < 0.1f && m_MCInfo.active)
            {
                m_MCInfo.hit = hit;
            }
        }

        public virtual bool IsBlindPlayer()
        {
            return false;
        }

        #region Sound Player
        public ResourceID WalkSound { get { return m_HeroData.WalkSoundID; } }

        protected void PlayDeathSound()
        {
            m_audioComponent.PlayAshot(m_HeroData.DeathSoundID);
        }

        protected void PlayRespawnSound()
        {
            m_audioComponent.PlayAshot(m_HeroData.RespawnSoundID);
        }
        #endregion

        #region Animator
        public void PlayAnimation(string anim, float speed = 1f)
        {
            m_AnimComponent.PlayAnimation2(anim, speed, true);
        }

        public void ResetAnimation()
        {
            m_AnimComponent.ResetAnimation2();
        }
        #endregion

        public Vector3 GetCurrentPos()
        {
            return this.Position;
        }

        #region Animation Event Handlers
        /// <summary>
        /// Animation event that applies the action's effect on the right frame. It does nothing
        /// unless an action is firing, and marks the effect as applied.
        /// </summary>
        public virtual void AnimAffect()
        {
            if (IsFiring)
            {
                switch (mActionType)
                {
                    case EActionType.Drop:
                        DropImmediately(false);
                        break;
                    case EActionType.DropFar:
                        DropImmediately(true);
                        break;
                    case EActionType.Pick:
                        PickupImmediately();
                        break;
                    case EActionType.Collect:
                        CollectImmediately();
                        break;
                    case EActionType.Use:
                        if (mInventory.GetCurrentSelectItemBase() != null)
                        {
                            mInventory.AffectTarget();
                            SendUseChargeLevel();
                        }
                        break;
                    case EActionType.FreeHand:
                        FreeHandAffect();
                        break;
                    case EActionType.Fishing:
                        FishingImmediately();
                        break;
                }
                mAnimAffected = true;
            }
        }

        /// <summary>
        /// Resets the animation at the end of a local action, or for any remote player, and shows
        /// the held stack fully after a pick or collect.
        /// </summary>
        public void AnimEnd()
        {
            if (IsFiring || !IsLocalHosted)
            {
                m_AnimComponent.SetAnimationSpeed(1.0f);
                this.ResetAnimation();
                if (mActionType == EActionType.Pick || mActionType == EActionType.Collect)
                {
                    mHoldGroup.ShowBottomRatio(1.0f);
                }
            }
        }

        /// <summary>
        /// Hides the held stack by ratio during drop, pick and collect animations.
        /// </summary>
        public void AnimDropEvent(float ratio)
        {
            if (mActionType == EActionType.DropFar || mActionType == EActionType.Drop || mActionType == EActionType.Pick || mActionType == EActionType.Collect)
            {
                mHoldGroup.HideTopRatio(ratio);
            }
            else if (mActionType == EActionType.Drop && mHoldGroup.IsHoldingFurniture())
            {
                ItemData itemData = ItemManager.instance.GetItemData((uint)mHoldGroup.ItemID);
                if (itemData.MaxFoldCount > 1)
                {
                    return;
                }
                mHoldGroup.HideTopRatio(ratio);
            }
        }

        public void AnimPickEvent(float ratio)
        {
            if (mActionType == EActionType.Pick || mActionType == EActionType.Collect)
            {
                mHoldGroup.ShowBottomRatio(ratio);
            }
        }

        public void SetHoldAnim(bool enable)
        {
            m_AnimComponent.SetHoldingState(enable);
        }

        /// <summary>
        /// Every bone effect with this key plays, so keys do not need to be unique.
        /// </summary>
        public void BoneEffectStart(uint effectKey)
        {
            for (int i = 0; i < m_boneEffects.Count; i++)
            {
                if (effectKey == m_boneEffects[i].EffectKey)
                {
                    m_boneEffects[i].Play();
                }
            }
        }

        public void BoneEffectStop(uint effectKey)
        {
            for (int i = 0; i < m_boneEffects.Count; i++)
            {
                if (effectKey == m_boneEffects[i].EffectKey)
                {
                    m_boneEffects[i].Stop();
                }
            }
        }

        #endregion

        #region TrailSmoke

        /// <summary>
        /// Uses the root particle system or a child. The loop stops at the first child with one.
        /// </summary>
        protected void InitTrailSmoke()
        {
            GameObject ps = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.EFFECT_SMOKETRAIL, CachedTransform);

            m_TrailSmokeEffect = ps.GetComponent<ParticleSystem>();
            if (m_TrailSmokeEffect == null)
            {
                foreach (var child in ps.transform)
                {
                    m_TrailSmokeEffect = ((Transform)child).GetComponent<ParticleSystem>();
                    if (m_TrailSmokeEffect != null)
                    {
                        break;
                    }
                }
            }
            m_TrailSmokeEffect.Stop();

            m_TrailSmokeEffect.transform.position = this.transform.position;
            m_TrailSmokeShowing = false;
        }
        /// <summary>
        /// Same search as InitTrailSmoke: the root particle system, or the first child that has
        /// one.
        /// </summary>
        protected void InitEmtionEfx()
        {
            GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.EFFECT_EMOTION_EFX, CachedTransform);

            m_EmotionEffect = go.GetComponent<ParticleSystem>();
            if (m_EmotionEffect == null)
            {
                foreach (var child in go.transform)
                {
                    m_EmotionEffect = ((Transform)child).GetComponent<ParticleSystem>();
                    if (m_EmotionEffect != null)
                    {
                        break;
                    }
                }
            }
            m_EmotionEffect.Stop();

            m_EmotionEfxShowing = false;

        }
        /// <summary>
        /// Both charge effects use the particle system on their prefab root.
        /// </summary>
        protected void InitChargeEfx()
        {
            GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.EFFECT_CHARGE_LEVELUP, CachedTransform);
            m_ChargeLevelUpEffect = go.GetComponent<ParticleSystem>();
            m_ChargeLevelUpEffect.Stop();

            GameObject go2 = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.EFFECT_CHARGE_UPDATE, CachedTransform);
            m_ChargeUpdateEffect = go2.GetComponent<ParticleSystem>();
            m_ChargeUpdateEffect.Stop();

            m_ChargeUpdateShowing = false;
        }

        /// <summary>
        /// Smoke shows for live, visible players moving faster than 0.5 or flying, and Play or Stop
        /// runs only when that changes.
        /// </summary>
        protected void UpdateTrailSmoke(float gametime)
        {
            bool bShow = false;
            if (IsDead || !m_visible)
            {
                bShow = false;
            }
            else
            {
                float magnitude = m_PhysXData.Velocity.magnitude;
                bShow = magnitude > ShowTrailMinTime || IsFlying;
            }

            if (bShow != m_TrailSmokeShowing)
            {
                m_TrailSmokeShowing = bShow;
                if (bShow)
                {
                    m_TrailSmokeEffect.Play();
                }
                else
                {
                    m_TrailSmokeEffect.Stop();
                }
            }
        }

        /// <summary>
        /// Plays or stops only on a change, so repeated calls do not restart the effect.
        /// </summary>
        public void ToggleEmotionEfx(bool tog)
        {
            if (m_EmotionEfxShowing != tog)
            {
                m_EmotionEfxShowing = tog;
                if (m_EmotionEfxShowing)
                {
                    m_EmotionEffect.Play();
                }
                else
                {
                    m_EmotionEffect.Stop();
                }
            }
        }

        public void PlayChargeLevelUpEfx()
        {
            m_ChargeLevelUpEffect.Play();
        }

        public void ToggleChargeUpdate(bool tog)
        {
            if (m_ChargeUpdateShowing != tog)
            {
                m_ChargeUpdateShowing = tog;
                if (m_ChargeUpdateShowing)
                {
                    m_ChargeUpdateEffect.Play();
                }
                else
                {
                    m_ChargeUpdateEffect.Stop();
                }
            }
        }
        #endregion

        #region FarmManager
        /// <summary>
        /// A player is locally hosted exactly when it is the local player.
        /// </summary>
        public override bool IsLocalHosted { get { return this.IsLocalPlayer(); } }

        protected bool mTweaking;
        /// <summary>
        /// Tweak state for nudging toward a cell center during an action; a positive mTweakTime
        /// marks a pending tweak.
        /// </summary>
        protected float mTweakTime;
        protected float mTweakAccTime;
        protected Winter.Inventory mInventory;
        protected Winter.HoldGroup mHoldGroup;

        private Transform mCellIndicatorParent;
        private Transform mPickupIndicator;
        private BoxElement mLastFocusedBoxElement;
        protected MatchGrid mFocusedGrid;
        protected MatchGrid.Cell mFocusedCell;
        /// <summary>
        /// False when the focus point, or the held shape, leaves the grid.
        /// </summary>
        public bool FocusedInCell;
        public Vector3 mFocusPosition;
        private PickupEntity mLastTargetPickup;
        private MatchGrid.Cell mLastOperatedCell;
        private Vector3 mTargetCellIndicatorPos;
        protected IEnumerator mInventoryAnimCoroutine;
        /// <summary>
        /// Cells covered by the held or used shape and their positions, built side by side in
        /// UpdateIndicators.
        /// </summary>
        private List<MatchGrid.Cell> mFocusedCellList = new List<MatchGrid.Cell>();
        private List<Vector3> mFocusedCellPos = new List<Vector3>();
        /// <summary>
        /// Indicator objects reused across frames. The pool grows on demand and never shrinks.
        /// </summary>
        private List<Transform> mCellIndicatorsPool = new List<Transform>();
        /// <summary>
        /// When set, the next indicator move snaps instead of tweening. It starts set, and
        /// TeleportTo sets it again.
        /// </summary>
        private bool mCellIndicatorSkipTween = true;

        // Touched animals
        List<Animal> mTouchedAnimals = new List<Animal>();

        public void AddTouchedAnimal(Animal animal)
        {
            mTouchedAnimals.Add(animal);
        }

        public void RemoveTouchedAnimal(Animal animal)
        {
            mTouchedAnimals.Remove(animal);
        }

        public MatchGrid.Cell FocusedCell { get { return this.mFocusedCell; } }
        public List<MatchGrid.Cell> FocusedCellList { get { return mFocusedCellList; } }
        public Vector3 FocusPos { get { return this.mFocusPosition; } }

        public PickupEntity TargetPickup { get; set; }
        /// <summary>
        /// Animal of the targeted pickup, or null.
        /// </summary>
        public Animal TargetAnimal { get { if (TargetPickup != null) return TargetPickup.GetAnimal(); return null; } }

        public MatchGrid.Cell GetLastOperatedCell()
        {
            return mLastOperatedCell;
        }

        public bool IsFocusedOn(BoxElement box)
        {
            if (mFocusedCell == null)
            {
                return false;
            }
            return box == mFocusedCell.boxElement;
        }

        /// <summary>
        /// New indicators start hidden under the shared parent.
        /// </summary>
        void SpawnOneCellIndicator()
        {
            GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.INGAME_CELL_INDICATOR);
            go.transform.position = Position;
            go.transform.parent = mCellIndicatorParent;
            go.SetActive(false);
            mCellIndicatorsPool.Add(go.transform);
        }

        /// <summary>
        /// Only local players call this, so remote players have no indicators.
        /// </summary>
        void LoadIndicators()
        {
            mCellIndicatorParent = new GameObject("IndicatorParent").transform;
            SpawnOneCellIndicator();

            GameObject ps = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.INGAME_GROUND_ITEM_INDICATOR, CachedTransform);
            mPickupIndicator = ps.transform;
            ps.SetActive(false);
        }

        /// <summary>
        /// Moves only when the target changes. The first placement snaps; later ones tween over
        /// 0.13 s after a 0.05 s delay.
        /// </summary>
        void SetCellIndicatorParent(Vector3 vTargetPos)
        {
            if (mTargetCellIndicatorPos != vTargetPos)
            {
                mTargetCellIndicatorPos = vTargetPos;
                mCellIndicatorParent.gameObject.SetActive(true);

                if (mCellIndicatorSkipTween)
                {
                    mCellIndicatorSkipTween = false;
                    mCellIndicatorParent.position = vTargetPos;
                }
                else
                {
                    DOTween.To(() => { return mCellIndicatorParent.position; }, x => { mCellIndicatorParent.position = x; }, vTargetPos, 0.13f).SetDelay(0.05f);
                }
            }
        }

        /// <summary>
        /// A multi-cell shape draws one indicator per cell; otherwise only the focused cell is
        /// drawn.
        /// </summary>
        void SetCellIndicatorVisual()
        {
            if (FocusedCellList.Count > 1)
            {
                SetCellIndicatorVisual(FocusedCellList);
            }
            else
            {
                SetCellIndicatorVisual(FocusedCell);
            }
        }

        /// <summary>
        /// Yellow means the action fits and red means it does not. Held furniture that cannot drop
        /// still shows yellow when the focused box can be collected. Seeds that cannot be planted,
        /// fertilizer off a plant field or on a tree field, and plain items over buildings,
        /// zero-capacity holders or stalls show red.
        /// </summary>
        Color GetIndicatorColorByHolding(MatchGrid.Cell cell)
        {
            if (mHoldGroup != null)
            {
                if (mHoldGroup.IsHoldingFurniture())
                {
                    if (!FocusedInCell || !cell.CanDropFurniture(mHoldGroup.HoldingLayer, mHoldGroup.ItemID))
                    {
                        if (GetFocusingBoxElement() != null && GetFocusingBoxElement().CanCollect(this, mInventory.GetCurrentSelectItemBase(), false))
                        {
                            return Color.yellow;
                        }
                        else
                        {
                            return Color.red;
                        }
                    }
                }
                else if (mHoldGroup.IsHoldingBuilding())
                {
                    HoldEntity holdEntity = mHoldGroup.HoldList[0];
                    Building building = holdEntity.GetComponent<Building>();
                    if (!cell.CanDropBuilding(building))
                    {
                        return Color.red;
                    }
                }
                else
                {
                    ItemBase item = mInventory.GetCurrentSelectItemBase();
                    if (item != null)
                    {
                        if (item.GetItemType() == EItemType.EItem_Seed)
                        {
                            ItemEntity itemSeed = item as ItemEntity;
                            if (!itemSeed.CanPlant(cell))
                            {
                                return Color.red;
                            }
                        }
                        else if (item.GetItemType() == EItemType.EItem_Fertilizer)
                        {
                            BoxElement fertilizerTarget = GetFocusingBoxElement();
                            if (fertilizerTarget == null || fertilizerTarget.BoxType != EBoxElementType.PlantField)
                            {
                                return Color.red;
                            }
                            Field field = fertilizerTarget as Field;
                            if (field.IsTreeField())
                            {
                                return Color.red;
                            }
                        }
                        else
                        {
                            if (FocusedCell == null)
                            {
                                return Color.red;
                            }

                            BoxElement boxInPlace = FocusedCell.boxElements[(int)EBoxElementLayer.Normal];
                            if (boxInPlace != null)
                            {
                                if (boxInPlace.BoxType == EBoxElementType.Building)
                                {
                                    return Color.red;
                                }
                                if (boxInPlace.BoxType == EBoxElementType.FurnitureHolder)
                                {
                                    FurnitureHolder h = boxInPlace as FurnitureHolder;
                                    if (h.Capacity == 0 || h.IsStall())
                                    {
                                        return Color.red;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            return Color.yellow;
        }

        /// <summary>
        /// The parent moves to its target while the children are placed, so their offsets come out
        /// right. It then moves back, so a running tween continues from where it was.
        /// </summary>
        void SetCellIndicatorVisual(List<MatchGrid.Cell> cells)
        {
            Vector3 oldParentPosition = mCellIndicatorParent.position;
            mCellIndicatorParent.position = mTargetCellIndicatorPos;

            int size = cells.Count;
            // Grows the pool to the number of cells.
            for (int i = mCellIndicatorsPool.Count; i < size; ++i)
            {
                SpawnOneCellIndicator();
            }
            int j = 0;
            for (; j < size; ++j)
            {
                Color color = Color.yellow;
                MatchGrid.Cell cell = cells[j];
                Vector3 pos = Vector3.zero;
                if (cell == null)
                {
                    pos = mFocusedCellPos[j];
                    mCellIndicatorsPool[j].position = pos;
                    color = Color.red;
                }
                else
                {
                    pos = mFocusedGrid.GetCellCenter(cell.x, cell.z);
                    color = GetIndicatorColorByHolding(cell);
                }
                mCellIndicatorsPool[j].gameObject.SetActive(true);
                mCellIndicatorsPool[j].position = pos;
                mCellIndicatorsPool[j].parent = mCellIndicatorParent;
                mCellIndicatorsPool[j].GetComponentInChildren<Renderer>().material.SetColor("_TintColor", color);
            }
            // Unused pool entries are hidden.
            for (; j < mCellIndicatorsPool.Count; ++j)
            {
                mCellIndicatorsPool[j].gameObject.SetActive(false);
            }
            mCellIndicatorParent.position = oldParentPosition;
        }

        /// <summary>
        /// Shows the focused cell, plus the zones around nearby trees when a tree seed is selected;
        /// indicators past those are hidden.
        /// </summary>
        void SetCellIndicatorVisual(MatchGrid.Cell cell)
        {
            Vector3 oldParentPosition = mCellIndicatorParent.position;
            mCellIndicatorParent.position = mTargetCellIndicatorPos;

            Vector3 pos = mFocusedGrid.GetCellCenter(cell.x, cell.z);
            // Focusing Cell
            mCellIndicatorsPool[0].gameObject.SetActive(true);
            mCellIndicatorsPool[0].position = pos;

            Color color = GetIndicatorColorByHolding(cell);
            mCellIndicatorsPool[0].GetComponentInChildren<Renderer>().material.SetColor("_TintColor", color);

            int firstIndex = 1;
            ItemEntity selectedItemEntity = mInventory.GetCurrentSelectItem();
            if (selectedItemEntity != null && selectedItemEntity.GetItemType() == EItemType.EItem_Seed)
            {
                ItemData itemData = selectedItemEntity.GetData();
                InteractEntityData entityData = InteractEntityManager.Instance().GetData(itemData.SpawnID);
                if (entityData.type == EInteractEntityType.ETree)
                {
                    firstIndex = SetCellIndicatorVisualForTree(cell);
                }
            }

            for (int i = firstIndex; i < mCellIndicatorsPool.Count; ++i)
            {
                mCellIndicatorsPool[i].gameObject.SetActive(false);
                mCellIndicatorsPool[i].position = pos;
            }
            mCellIndicatorParent.position = oldParentPosition;
        }

        /// <summary>
        /// Collects trees within TreeZoneOffset of the focused cell, then every cell within that
        /// offset of any such tree, except the focused cell and without duplicates. Example: offset
        /// 1 and one tree give that tree's 3x3 block minus the focused cell if it lies inside. Zone
        /// indicators are unparented so they stay on their cells, and the main one turns red if any
        /// exist. Returns the first unused pool index.
        /// </summary>
        int SetCellIndicatorVisualForTree(MatchGrid.Cell cell)
        {
            List<MatchGrid.Cell> trees = new List<MatchGrid.Cell>();
            int zoneOffset = GameFacade.GetGameConfig().TreeZoneOffset;
            for (int offsetX = -zoneOffset; offsetX <= zoneOffset; ++offsetX)
            {
                for (int offsetZ = -zoneOffset; offsetZ <= zoneOffset; ++offsetZ)
                {
                    MatchGrid.Cell gridCell = mFocusedGrid.GetCellWithGridCoord(cell.x + offsetX, cell.z + offsetZ);
                    if (gridCell != null && gridCell.boxElement != null && gridCell.boxElement.Content != null && gridCell.boxElement.Content.GetInteractEntityType() == EInteractEntityType.ETree)
                    {
                        trees.Add(gridCell);
                    }
                }
            }

            List<MatchGrid.Cell> treeZoneCells = new List<MatchGrid.Cell>();
            for (int treeIndex = 0; treeIndex < trees.Count; ++treeIndex)
            {
                MatchGrid.Cell treeCell = trees[treeIndex];
                for (int offsetX = -zoneOffset; offsetX <= zoneOffset; ++offsetX)
                {
                    for (int offsetZ = -zoneOffset; offsetZ <= zoneOffset; ++offsetZ)
                    {
                        MatchGrid.Cell gridCell = mFocusedGrid.GetCellWithGridCoord(treeCell.x + offsetX, treeCell.z + offsetZ);
                        if (gridCell != null && gridCell != cell && !treeZoneCells.Contains(gridCell))
                        {
                            treeZoneCells.Add(gridCell);
                        }
                    }
                }
            }

            int index = mCellIndicatorsPool.Count;
            int count = treeZoneCells.Count + 1;
            for (int i = index; i < count; ++i)
            {
                SpawnOneCellIndicator();
            }
            int j = 1;
            for (; j < count; ++j)
            {
                MatchGrid.Cell zoneCell = treeZoneCells[j - 1];
                Vector3 pos = mFocusedGrid.GetCellCenter(zoneCell);
                mCellIndicatorsPool[j].gameObject.SetActive(true);
                mCellIndicatorsPool[j].position = pos;
                mCellIndicatorsPool[j].parent = null;
                mCellIndicatorsPool[j].GetComponentInChildren<Renderer>().material.SetColor("_TintColor", new Color(0.8f, 0.2f, 0.2f));
            }

            if (j > 1)
            {
                mCellIndicatorsPool[0].GetComponentInChildren<Renderer>().material.SetColor("_TintColor", Color.red);
            }
            return j;
        }

        void SetPickupIndicator(Vector3 pos)
        {
            mPickupIndicator.gameObject.SetActive(true);
            mPickupIndicator.position = pos;
        }

        /// <summary>
        /// Picks the pickup closest to the focus point in the 3x3 cells around the focused cell. It
        /// skips pickups on plant fields, auto-gathering ones, inactive ones and ones shown on a
        /// stall. A candidate must be within 1 unit of the focus point and in front of the player:
        /// within 90 degrees normally, within about 30 degrees (cos 0.866) when attached to a
        /// holder. A new target may show a pickup tip.
        /// </summary>
        void UpdateTargets()
        {
            PickupEntity oldTarget = TargetPickup;
            TargetPickup = null;

            float dist = float.MaxValue;
            for (int x = mFocusedCell.x - 1; x <= mFocusedCell.x + 1; x++)
            {
                for (int z = mFocusedCell.z - 1; z <= mFocusedCell.z + 1; z++)
                {
                    MatchGrid.Cell cell = mFocusedGrid.GetCellWithGridCoord(x, z);
                    if (cell == null || cell.DroppedPickup == null)
                    {
                        continue;
                    }

                    FurnitureHolder fHolder = cell.boxElements[(int)EBoxElementLayer.Normal] as FurnitureHolder;
                    foreach (PickupEntity p in cell.DroppedPickup)
                    {
                        if (p.AttachingHolder != null && p.AttachingHolder.BoxType == EBoxElementType.PlantField)
                        {
                            continue;
                        }
                        if (p.IsAutoGathering)
                        {
                            continue;
                        }
                        if (!p.gameObject.activeSelf)
                        {
                            continue;
                        }
                        if (fHolder != null)
                        {
                            if (fHolder.IsStall())
                            {
                                if (p.IsInventoryItemDisplay)
                                {
                                    continue;
                                }
                            }
                        }

                        Vector3 vOffset = p.Position - mFocusPosition;
                        vOffset.y = 0;
                        float sqrMag = vOffset.sqrMagnitude;
                        if (sqrMag > 1f)
                        {
                            continue;
                        }

                        float cosMin = 0.0f;
                        if (p.AttachingHolder != null)
                        {
                            cosMin = 0.866f;
                        }
                        Vector3 ToPickup = p.Position - Position;
                        ToPickup.y = 0;
                        if (Vector3.Dot(Forward, ToPickup.normalized) < cosMin)
                        {
                            continue;
                        }
                        if (sqrMag < dist)
                        {
                            dist = sqrMag;
                            TargetPickup = p;
                        }
                    }
                }
            }
            if (oldTarget != TargetPickup && TargetPickup != null)
            {
                CheckAndShowPickupTips();
            }
        }

        /// <summary>
        /// Operability comes from the inventory; the grid argument is not read.
        /// </summary>
        bool IsCellOperable(MatchGrid grid, MatchGrid.Cell cell)
        {
            return mInventory.IsTargetOperable(cell);
        }

        /// <summary>
        /// Sickles, watering cans and seeds keep their exact cell unless something special is held.
        /// </summary>
        bool ShouldAutoSnapFocusedCell()
        {
            // special holding, can always snap
            if (!mHoldGroup.IsHoldingSpecial())
            {
                ItemBase item = mInventory.GetCurrentSelectItemBase();
                if (item != null)
                {
                    if (item.GetItemType() == EItemType.EItem_Tool)
                    {
                        ToolEntity tool = item as ToolEntity;
                        if (tool.GetData().ToolType == EToolType.ETool_Sickle || tool.GetData().ToolType == EToolType.ETool_WaterCan)
                        {
                            return false;
                        }
                    }
                    else if (item.GetItemType() == EItemType.EItem_Seed)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// When the focused cell is not operable, focus moves to the first neighbour in front of
        /// the player that is operable and whose center is within GroundSnapOffset cells of the
        /// focus point on both axes. Example: cell size 1 and offset 0.6 need both gaps under 0.6.
        /// </summary>
        void AutoSnapFocusedCell()
        {
            if (mFocusedCell == null || IsCellOperable(mFocusedGrid, mFocusedCell))
            {
                return;
            }

            if (!ShouldAutoSnapFocusedCell())
            {
                return;
            }

            for (int x = mFocusedCell.x - 1; x <= mFocusedCell.x + 1; x++)
            {
                for (int z = mFocusedCell.z - 1; z <= mFocusedCell.z + 1; z++)
                {
                    MatchGrid.Cell neighborCell = mFocusedGrid.GetCellWithGridCoord(x, z);
                    if (neighborCell == mFocusedCell || neighborCell == null)
                    {
                        continue;
                    }

                    Vector3 vSnapTarget = mFocusedGrid.GetCellCenter(x, z);
                    Vector3 vToTarget = vSnapTarget - Position;
                    if (Vector3.Dot(vToTarget, Forward) <= 0)
                    {
                        continue;
                    }

                    if (IsCellOperable(mFocusedGrid, neighborCell) &&
                        Mathf.Abs(mFocusPosition.x - vSnapTarget.x) < mFocusedGrid.CellSize * GameFacade.GetGameConfig().GroundSnapOffset &&
                        Mathf.Abs(mFocusPosition.z - vSnapTarget.z) < mFocusedGrid.CellSize * GameFacade.GetGameConfig().GroundSnapOffset)
                    {
                        mFocusedCell = neighborCell;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame focus. The focus point sits GroundIndicatorDist ahead of the player, plus half
        /// the held shape's width. From it come the focused cell, any snap and the cells covered by
        /// the held shape or by a charge-sized use shape; indicators and the target pickup are then
        /// refreshed.
        /// </summary>
        void UpdateIndicators()
        {
            InteractEntityData entityData = null;
            if (mHoldGroup != null)
            {
                entityData = mHoldGroup.GetInteractEntityData();
            }

            float offset = GameFacade.GetGameConfig().GroundIndicatorDist;
            if (entityData != null)
            {
                EBoxRotType rot_type = BoxElement.GetRotTypeByForward(Forward);
                // Example: an indicator distance of 0.8 and a shape 2 wide in the current rotation
                // put the focus point 1.8 ahead.
                float shapeSize = Mathf.Abs((int)entityData.GetWidth(rot_type)) * 0.5f;
                offset += shapeSize;
            }

            FocusedInCell = true;

            mFocusPosition = Position + Forward * offset;
            MatchGrid.Cell cell = mFocusedGrid.GetCellByPosition(mFocusPosition);
            // When the point falls off the grid, the previous focused cell is kept but marked as
            // outside.
            if (cell == null)
            {
                FocusedInCell = false;
            }
            else
            {
                mFocusedCell = cell;
            }

            AutoSnapFocusedCell();

            mFocusedCellList.Clear();
            mFocusedCellPos.Clear();

            // With no held entity, a chargeable selected item defines the shape at its current
            // charge level.
            IShapeData shapeData = entityData;
            if (shapeData == null)
            {
                ItemDataBase useItemData = GetChargeDefItemDataBase();
                if (useItemData != null)
                {
                    useItemData.SetChargeLevel(GetUseChargeLevel());
                    shapeData = useItemData;
                }
            }

            if (shapeData != null)
            {
                EBoxRotType rot_type = BoxElement.GetRotTypeByForward(Forward);

                Vector3 vStaticPosition = mFocusPosition;
                // After a snap, the shape is centered on the snapped cell, not on the raw focus
                // point.
                if (mFocusedCell != cell)
                {
                    vStaticPosition = mFocusedGrid.GetCellCenter(mFocusedCell);
                }

                List<Vector3> cell_list = mFocusedGrid.GetPossessCellPositions(vStaticPosition, rot_type, shapeData, true);
                for (int i = 0; i < cell_list.Count; ++i)
                {
                    MatchGrid.Cell possessCell = mFocusedGrid.GetCellByPosition(cell_list[i]);
                    // Off-grid or mesh-blocked cells cancel the whole shape for special or
                    // furniture holds; otherwise they are just skipped.
                    if (possessCell == null || possessCell.isMeshBlock)
                    {
                        if (mHoldGroup.IsHoldingSpecial() || mHoldGroup.IsHoldingFurniture())
                        {
                            mFocusedCellList.Clear();
                            FocusedInCell = false;
                            break;
                        }
                    }
                    else
                    {
                        mFocusedCellList.Add(possessCell);
                        mFocusedCellPos.Add(cell_list[i]);
                    }
                }

                if (mFocusedCellList.Count == 0)
                {
                    FocusedInCell = false;
                }
            }

            // The indicator parent follows the first covered cell, or the focused cell when no
            // shape applies.
            if (mFocusedCellList.Count > 0)
            {
                MatchGrid.Cell focusCell = mFocusedCellList[0];
                Vector3 vTargetPos = mFocusedGrid.GetCellCenter(focusCell.x, focusCell.z);

                SetCellIndicatorParent(vTargetPos);
            }
            else if (mFocusedCell != null)
            {
                Vector3 vTargetPos = mFocusedGrid.GetCellCenter(mFocusedCell.x, mFocusedCell.z);

                SetCellIndicatorParent(vTargetPos);
            }

            // Nothing is drawn until some cell has been focused.
            if (mFocusedCell == null && mFocusedCellList.Count == 0)
            {
                return;
            }
            SetCellIndicatorVisual();

            this.UpdateTargets();

            if (TargetPickup != null && TargetPickup.PickupType != EPickupType.EMonster)
            {
                SetPickupIndicator(TargetPickup.Position);
            }
            else
            {
                mPickupIndicator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// When the target lies on another grid, it switches to that grid first and announces the
        /// change. It then moves the player, snaps the camera and makes the next indicator
        /// placement snap.
        /// </summary>
        public void TeleportTo(Vector3 pos, Quaternion rot)
        {
            MatchGrid newGrid = TSingleton<MatchGridManager>.instance.GetMatchGridByPos(pos);
            if (newGrid != null)
            {
                TSingleton<MatchGridManager>.instance.SwitchToMatchGrid(newGrid, pos);
                MatchGrid oldGrid = mFocusedGrid;
                UpdateCurrentMatchGrid(newGrid);

                if (oldGrid != mFocusedGrid)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.PLAYER_SWITCH_GRID, new object[] { mFocusedGrid });
                }
            }

            Position = pos;
            Rotation = rot;
            FollowCamera cam = FollowCamera.instance;
            cam.Target = this.gameObject.transform;
            cam.SnapToTarget();

            mCellIndicatorSkipTween = true;
        }

        public virtual void OnInventorySelectedSlotChange()
        {
            mLastOperatedCell = null;
        }

        public bool AddItem(ItemBase item)
        {
            int index = mInventory.AddItem(item);
            return (index >= 0);
        }

        public bool AddItemToEmpty(ItemBase item, int slot)
        {
            int index = mInventory.AddItemToEmpty(item);
            return (index >= 0);
        }

        public bool ReduceDurability(ItemBase item, float durability)
        {
            return mInventory.ChangeItemDurability(item, durability);
        }

        public virtual bool RemoveItem(ItemBase item)
        {
            return mInventory.RemoveItem(item);
        }

        public bool ConsumeItem(int itemID, int count)
        {
            return mInventory.ConsumeItem(itemID, count, true, false);
        }

        public int ConsumeItemBase(ItemEntity item, int count = 1)
        {
            return mInventory.ConsumeItemBase(item, count, true);
        }

        public BoxElement GetFocusingBoxElement()
        {
            if (mFocusedCell == null)
            {
                return null;
            }
            return mFocusedCell.boxElement;
        }

        public InteractEntity GetFocusingBoxContent()
        {
            BoxElement box = GetFocusingBoxElement();
            return (box == null) ? null : box.Content;
        }

        public bool IsStandingOn(BoxElement box)
        {
            MatchGrid.Cell cell = mFocusedGrid.GetCellByPosition(Position);
            if (cell == null)
            {
                return false;
            }
            return cell.ContainBoxElement(box);
        }

        /// <summary>
        /// Chooses drop, collect or pick up. Something special held always drops. With no pickup
        /// targeted, or furniture held, a collectable focused box is collected; otherwise the held
        /// item drops. Holding the same item as the target picks up to stack, holding something
        /// else drops, and empty hands pick up. A drop needs the focus inside the grid.
        /// </summary>
        public bool DropOrPickup()
        {
            bool needDrop = false;
            if (mHoldGroup.IsHoldingSpecial())
            {
                needDrop = true;
            }
            else if (TargetPickup == null || mHoldGroup.IsHoldingFurniture())
            {
                BoxElement boxFocused = GetFocusingBoxElement();
                ItemBase item = mInventory.GetCurrentSelectItemBase();
                if (boxFocused != null && boxFocused.CanCollect(this, item, true))
                {
                    return StartFire_Collect(boxFocused);
                }

                if (mLiftChargeTimeAccumulator > 0f)
                {
                    this.ResetLiftingCharge();
                    this.ResetAnimation();
                }

                needDrop = true;
            }
            else if (mHoldGroup.IsHolding)
            {
                if (mHoldGroup.ItemID != -1 && mHoldGroup.ItemID == TargetPickup.ItemID)
                {
                    return StartFire_Pickup();
                }
                needDrop = true;
            }
            else
            {
                return StartFire_Pickup();
            }
            if (needDrop)
            {
                if (!FocusedInCell)
                {
                    return false;
                }
                return StartFire_Drop();
            }
            return false;
        }

        /// <summary>
        /// After collecting, the top of the held stack is hidden fully.
        /// </summary>
        protected virtual void CollectImmediately()
        {
            BoxElement collect = GetFocusingBoxElement();
            if (collect != null)
            {
                collect.OnInteract(EInteractType.OnCollect, this);
            }
            mHoldGroup.HideTopRatio(1f);
        }

        public virtual void PickupImmediately()
        {
            if (TargetPickup == null)
            {
                return;
            }
            if (TargetPickup.PickupType == EPickupType.EItem)
            {
                PickupItem();
            }
            else if (TargetPickup.PickupType == EPickupType.EAnimal)
            {
                PickupInteractEntity(TargetPickup);
            }
            mHoldGroup.HideTopRatio(1f);

            if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_PickupItem_))
            {
                FarmManager.instance.SetTutorialDone(ETutorialType.Tutorial_PickupItem_);
            }
        }
        /// <summary>
        /// Creates an item with the pickup's count and levels. If the inventory rejects it, the
        /// pickup keeps the remainder read from the item's count; otherwise the pickup dies. A
        /// stall display slot is rewritten with whatever is left.
        /// </summary>
        protected void PickupItem()
        {
            ItemEntity item = ItemManager.instance.CreateItem(TargetPickup.ItemID, this, (short)TargetPickup.Count, 1);
            item.SetLevelCountList(TargetPickup.LevelList.ToArray(), TargetPickup.CountList.ToArray(), -1);
            int index = mInventory.AddItem(item);
            uint countLeft = 0;

            bool isStallFurniture = TargetPickup.IsInventoryItemDisplay;
            bool isPickupItemRemoved = false;

            if (index == -1)
            {
                TargetPickup.Count = item.GetCount(0);
                countLeft = item.GetCount(0);
            }
            else
            {
                countLeft = 0;
                isPickupItemRemoved = true;
            }

            if (isStallFurniture && mFocusedCell != null)
            {
                BoxElement displayHolder = mFocusedCell.boxElements[(int)EBoxElementLayer.Normal];
                if (displayHolder != null && displayHolder.BoxType == EBoxElementType.FurnitureHolder)
                {
                    FurnitureHolder holder = displayHolder as FurnitureHolder;
                    holder.SetInventoryItemDirect(TargetPickup.SlotInInventory, TargetPickup.ItemID, countLeft, TargetPickup.LevelList.ToArray(), TargetPickup.CountList.ToArray());
                }
            }

            if (isPickupItemRemoved)
            {
                TargetPickup.Die();
                TargetPickup = null;
            }
        }

        protected void PickupInteractEntity(PickupEntity pickup)
        {
            pickup.OnInteract(EInteractType.OnCollect, this);
        }

        /// <summary>
        /// Drops at the focus point. If the point is off the grid but within one cell size of the
        /// focused cell's center, it drops at that center instead; farther off, nothing drops.
        /// </summary>
        public virtual void DropImmediately(bool dropFar)
        {
            ItemBase srcItem = mInventory.GetCurrentSelectItemBase();

            if (mFocusedGrid == null)
            {
                return;
            }

            Vector3 focusPos = mFocusPosition;
            MatchGrid.Cell newFocusCell = mFocusedGrid.GetCellByPosition(mFocusPosition);
            if (newFocusCell == null && mFocusedCell != null)
            {
                Vector3 fixedFocusPos = mFocusedGrid.GetCellCenter(mFocusedCell);
                if ((mFocusPosition - fixedFocusPos).sqrMagnitude > (mFocusedGrid.CellSize * mFocusedGrid.CellSize))
                {
                    return;
                }
                focusPos = fixedFocusPos;
            }

            DoDrop(srcItem, dropFar, focusPos);
        }

        /// <summary>
        /// Far drops throw the item, special holds drop the held entity, and plain drops place the
        /// item at the position.
        /// </summary>
        protected void DoDrop(ItemBase item, bool dropFar, Vector3 position)
        {
            if (dropFar)
            {
                item.OnDropFar();
            }
            else if (mHoldGroup.IsHoldingSpecial())
            {
                HoldEntity holdEntity = mHoldGroup.HoldList[0];
                DropInteractEntity(holdEntity);
            }
            else
            {
                if (mHoldGroup.IsHoldingFurniture())
                {
                    GameEventLogger.LogDropFurniture((ushort)mHoldGroup.ItemID);
                }
                item.OnDrop(position);
                if (item.GetCount(0) > 0)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ON_ITEM_DROPPED, new object[] { this.mInventory.CurrentSelect });
                }
                if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_Cave_))
                {
                    CheckAndShowThrowTips();
                }
            }
        }

        /// <summary>
        /// Shown only up to character level 5, only while the pickup tutorial is new, and then with
        /// a 25% chance.
        /// </summary>
        protected void CheckAndShowPickupTips()
        {
            if (SkillSet.GetSkillLevel(EPlayerSkillType.Character) > 5)
                return;

            if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_PickupItem_))
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll < 0.25f)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_PICKUP_1") });
                }
            }
        }

        protected void CheckAndShowPickupFurnitureTips()
        {
            if (SkillSet.GetSkillLevel(EPlayerSkillType.Character) > 5)
                return;

            if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_PickupFurniture_))
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll < 0.25f)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_PICKUP_2") });
                }
            }
        }

        /// <summary>
        /// 30% chance, only up to character level 5.
        /// </summary>
        protected void CheckAndShowFailPickupFurnitureTips()
        {
            if (SkillSet.GetSkillLevel(EPlayerSkillType.Character) > 5)
                return;

            float roll = UnityEngine.Random.Range(0f, 1f);
            if (roll < 0.3f)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_PICKUP_4") });
            }
        }

        /// <summary>
        /// Always shown while the cave tutorial is running; otherwise a 25% chance.
        /// </summary>
        protected void CheckAndShowThrowTips()
        {
            bool useTutorial = false;

            TutorialDirector dir = FarmManager.instance.GetCurrentTutorial();
            if (dir != null && dir.TutorialType == ETutorialType.Tutorial_Cave_)
            {
                useTutorial = true;
            }
            else
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll < 0.25f)
                {
                    useTutorial = true;
                }
            }

            if (useTutorial)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_THROW_1") });
            }
        }

        protected void CheckAndShowThrowToFurnitureTips()
        {
            if (SkillSet.GetSkillLevel(EPlayerSkillType.Character) > 5)
                return;

            float roll = UnityEngine.Random.Range(0f, 1f);
            if (roll < 0.25f)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_TUTORIAL_TIP_THROW_2") });
            }
        }

        protected void DropInteractEntity(HoldEntity holdEntity)
        {
            InteractEntity interactEntity = holdEntity.GetComponentInChildren<InteractEntity>();
            if (interactEntity != null)
            {
                interactEntity.OnInteract(EInteractType.OnDrop, this);
                Building building = interactEntity.EntityHolder as Building;
                Animal animal = interactEntity.EntityHolder as Animal;
                if (building != null)
                {
                    GameEventLogger.LogDropBuilding((ushort)building.BuildingDataID);
                }
                else if (animal != null)
                {

                }
            }
        }

        /// <summary>
        /// Speed scales the timeline: with speed 2, a 1.0 s duration and a 0.4 s cooldown become
        /// 0.5 s and 0.2 s. Only locally hosted players run the stage coroutine.
        /// </summary>
        public void StartInventoryAnim(string anim, float duration, float cd_time = 0, float queue_time = 0, float speed = 1f)
        {
            if (anim != string.Empty && duration > 0)
            {
                PlayAnimation(anim, speed);
            }

            if (IsLocalHosted)
            {
                duration /= speed;
                cd_time /= speed;
                queue_time /= speed;

                mInventoryAnimCoroutine = InventoryAnimTime(duration, cd_time, queue_time);
                StartCoroutine(mInventoryAnimCoroutine);
            }
        }

        /// <summary>
        /// Stage timeline: started for one frame, cooldown until cd_time, queue until queue_time,
        /// interruptable until duration, then StopFire. Example: duration 1.0, cooldown 0.3 and
        /// queue 0.6 give 0.3 s cooldown, 0.3 s queue and 0.4 s interruptable. A stage is skipped
        /// when its bounds are out of order, and a charged action stays in cooldown for the whole
        /// duration.
        /// </summary>
        protected IEnumerator InventoryAnimTime(float duration, float cd_time, float queue_time)
        {
            mActionAnimStage = EActionAnimStage.EStarted;
            yield return new WaitForEndOfFrame(); // Protection

            if (GetUseChargeLevel() == 0)
            {
                if (cd_time > 0 && cd_time <= duration)
                {
                    mActionAnimStage = EActionAnimStage.ECD;
                    yield return new WaitForSeconds(cd_time);
                }
                if (queue_time > cd_time && queue_time <= duration)
                {
                    mActionAnimStage = EActionAnimStage.EQueue;
                    yield return new WaitForSeconds(queue_time - cd_time);
                }
                if (duration > queue_time)
                {
                    mActionAnimStage = EActionAnimStage.EInterruptable;
                    yield return new WaitForSeconds(duration - queue_time);
                }
            }
            else
            {
                mActionAnimStage = EActionAnimStage.ECD;
                yield return new WaitForSeconds(duration);
            }

            StopFire();
            mInventoryAnimCoroutine = null;
        }

        /// <summary>
        /// Stops the stage coroutine so its StopFire cannot run later, restores the held stack
        /// after a pick or collect, and ends the action now.
        /// </summary>
        protected void InterruptActionAnim()
        {
            if (mInventoryAnimCoroutine != null)
            {
                StopCoroutine(mInventoryAnimCoroutine);
                mInventoryAnimCoroutine = null;
            }
            if (mActionType == EActionType.Pick || mActionType == EActionType.Collect)
            {
                mHoldGroup.ShowBottomRatio(1f);
            }
            this.StopFire();
        }

        #region Tutorial Actions

        /// <summary>
        /// The first fishing attempt starts the fishing tutorial instead of fishing, and flags the
        /// next release to be swallowed.
        /// </summary>
        bool CheckTutorial(EFireType actionType)
        {
            if (actionType == EFireType.Fishing)
            {
                // Fishing
                if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_Fishing_))
                {
                    FarmManager.instance.StartTutorial(ETutorialType.Tutorial_Fishing_);
                    TriggeredUseTutorial = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A focused box whose trigger action matches the fire type hands over its child trigger.
        /// </summary>
        TriggerBase CheckTriggerBox(EFireType actionType)
        {
            BoxElement boxElement = GetFocusingBoxElement();
            if (boxElement != null && boxElement.GetTriggerBoxActionType() == actionType)
            {
                TriggerBase trigger = boxElement.GetComponentInChildren<TriggerBase>();
                if (trigger != null)
                {
                    return trigger;
                }
            }
            return null;
        }

        /// <summary>
        /// The owner is set only while the trigger activates.
        /// </summary>
        bool CheckAndActiveTriggerBox(EFireType actionType)
        {
            TriggerBase trigger = CheckTriggerBox(actionType);
            if (trigger != null)
            {
                trigger.SetOwner(this);
                trigger.Activate();
                trigger.SetOwner(null);
                return true;
            }
            return false;
        }

        List<TriggerBase> mActiveTriggers = new List<TriggerBase>();

        public void RegisterButtonTrigger(TriggerBase trigger)
        {
            if (!mActiveTriggers.Contains(trigger))
            {
                mActiveTriggers.Add(trigger);
            }
        }

        public void UnregisterButtonTrigger(TriggerBase trigger)
        {
            if (mActiveTriggers.Contains(trigger))
            {
                mActiveTriggers.Remove(trigger);
            }
        }

        /// <summary>
        /// Returns the first registered trigger bound to this button, in registration order.
        /// </summary>
        TriggerBase CheckTriggers(EFireType actionType)
        {
            foreach (TriggerBase trigger in mActiveTriggers)
            {
                if (trigger.mActivationButton == actionType)
                {
                    return trigger;
                }
            }
            return null;
        }

        bool CheckAndActivateTriggers(EFireType actionType)
        {
            TriggerBase trigger = CheckTriggers(actionType);
            if (trigger != null)
            {
                trigger.Activate();
                return true;
            }
            return false;
        }

        #endregion
        #region Tweak Character Position

        /// <summary>
        /// Use charging shows only after the button has been held this long.
        /// </summary>
        static float chargeStartTime = 0.15f;
        protected static float sTweakSpeed = 2f;
        protected static float sTweakMaxDist = 0.2f;
        protected Vector3 mTweakDir = Vector3.zero;
        protected float mTweakDist;

        /// <summary>
        /// Nudges the player toward the center of the cell they stand on, across their facing axis,
        /// and squares the facing. Facing roughly along Z (yaw 315 to 45 or 135 to 225) in the
        /// focused cell's column moves along X; facing along X in its row moves along Z. Example: x
        /// 3.35 with center 3.5 gives a move right of 0.15, capped at 0.2.
        /// </summary>
        public void TweakToCellCenter(float time)
        {
            if (sTweakSpeed <= 0)
            {
                return;
            }
            Quaternion quat = Rotation;
            float angle = quat.eulerAngles.y;
            MatchGrid grid = TSingleton<MatchGridManager>.instance.CurrentGrid;
            int cellX, cellZ;
            if (grid.GetCellByPosition(Position, out cellX, out cellZ))
            {
                Vector3 pos = grid.GetCellCenter(cellX, cellZ);
                if (mFocusedCell.x == cellX && (angle > 315 || angle <= 45 || (angle > 135 && angle <= 225)))
                {
                    mTweakDir = (Position.x > pos.x) ? Vector3.left : Vector3.right;
                    mTweakDist = Mathf.Min(Mathf.Abs(Position.x - pos.x), sTweakMaxDist);
                    mTweakTime = time;
                    mTweakAccTime = 0;
                    if (Forward.z >= 0)
                    {
                        Forward = Vector3.forward;
                    }
                    else
                    {
                        Forward = Vector3.back;
                    }
                }
                else if (mFocusedCell.z == cellZ && ((angle > 45 && angle <= 135) || (angle > 225 && angle <= 315)))
                {
                    mTweakDir = (Position.z > pos.z) ? Vector3.back : Vector3.forward;
                    mTweakDist = Mathf.Min(Mathf.Abs(Position.z - pos.z), sTweakMaxDist);
                    mTweakTime = time;
                    mTweakAccTime = 0;
                    if (Forward.x >= 0)
                    {
                        Forward = Vector3.right;
                    }
                    else
                    {
                        Forward = Vector3.left;
                    }
                }
            }
        }

        #endregion
        #region character nearby area occluder
        protected List<FadeOccluder> mFadeOccluders;

        /// <summary>
        /// Box-casts 4 units from the player toward the camera. Newly hit occluders fade out, ones
        /// still hit stay faded, and ones no longer hit fade back in. The list becomes null when
        /// nothing is hit.
        /// </summary>
        protected void UpdateFadeOccluder()
        {
            float checkLength = 4f;
            Vector3 cam2Player = MyFollowCamera.CamPos - Position;
            cam2Player.Normalize();

            Vector3 halfExtent = new Vector3(0.5f, 0.5f, 0.5f);
            RaycastHit[] hitList = Physics.BoxCastAll(Position, halfExtent, cam2Player, Quaternion.identity, checkLength, PhysicsUtil.TraceFlag_Occluder);
            List<FadeOccluder> newOccluders = new List<FadeOccluder>();

            for (int nIndex = 0; nIndex < hitList.Length; ++nIndex)
            {
                Collider coll = hitList[nIndex].collider;
                FadeOccluder occluder = coll.GetComponent<FadeOccluder>();
                if (newOccluders != null)
                {
                    newOccluders.Add(occluder);
                    if (mFadeOccluders != null)
                    {
                        if (!mFadeOccluders.Contains(occluder))
                        {
                            occluder.FadeOut();
                        }
                        else
                        {
                            mFadeOccluders.Remove(occluder);
                        }
                    }
                    else
                    {
                        occluder.FadeOut();
                    }
                }
            }
            // Fade In those not contained
            if (mFadeOccluders != null)
            {
                for (int nIndex = 0; nIndex < mFadeOccluders.Count; ++nIndex)
                {
                    mFadeOccluders[nIndex].FadeIn();
                }
            }
            if (newOccluders.Count == 0)
            {
                mFadeOccluders = null;
            }
            else
            {
                mFadeOccluders = newOccluders;
            }
        }
        #endregion

        /// <summary>
        /// Removes occluders whose parent is the dying entity, without fading them in.
        /// </summary>
        public void OnInteractEntityDie(InteractEntity interact)
        {
            if(mFadeOccluders != null)
            {
                int i=0;
                while(i < mFadeOccluders.Count)
                {
                    if(mFadeOccluders[i].Parent == interact)
                    {
                        mFadeOccluders[i] = null;
                        mFadeOccluders.RemoveAt(i);
                    } else
                    {
                        i++;
                    }
                }
            }
        }

        #region Attack & Use Tool

        /// <summary>
        /// Animation event for tool attacks. A rectangle AttackWidth to each side, from the player
        /// to AttackDistance ahead, is built when the width is positive. Cells within
        /// AttackDistance of the focused cell, counted in whole cells, are then scanned for
        /// pickups.
        /// </summary>
        public void AnimDoAttack()
        {
            MatchGrid grid = TSingleton<MatchGridManager>.instance.CurrentGrid;
            MatchGrid.Cell cell = this.FocusedCell;
            if (grid == null || cell == null)
            {
                return;
            }
            ToolEntity tool = mInventory.GetCurrentSelectItemBase() as ToolEntity;
            if (tool == null)
            {
                return;
            }
            if (tool.AttackDistance <= 0)
            {
                return;
            }

            OrientedRectangle rectangle = null;
            if (tool.AttackWidth > 0)
            {
                Vector3 vOffset = Forward * tool.AttackDistance;
                Vector3 right_v = Vector3.Cross(Forward, Vector3.up);
                right_v = right_v.normalized * tool.AttackWidth;
                Vector3 backCenter = Position; // towards Forward
                Vector3 frontCenter = Position + vOffset;
                Vector3 backRight = backCenter + right_v;
                Vector3 backLeft = backCenter - right_v;
                Vector3 frontLeft = frontCenter - right_v;
                Vector3 frontRight = frontCenter + right_v;

                rectangle = new OrientedRectangle(backRight, backLeft, frontLeft, frontRight);
            }

            // Pickup Actor  Attackable
            int radiusCellOffset = (int)(tool.AttackDistance / this.mFocusedGrid.CellSize);
            // Example: distance 2.5 and cell size 1 scan 2 cells each way, a 5x5 block.
            for (int x = cell.x - radiusCellOffset; x <= cell.x + radiusCellOffset; ++x)
            {
                for (int z = cell.z - radiusCellOffset; z <= cell.z + radiusCellOffset; ++z)
                {
                    MatchGrid.Cell pickupCell = grid.GetCellWithGridCoord(x, z);
                    if (pickupCell != null && pickupCell.DroppedPickup != null)
                    {
                        List<PickupEntity> pickupList = pickupCell.DroppedPickup;
                        int i = 0;
                        // The index advances only when AttackPickup returns false, that is, when
                        // the pickup was not killed.
                        while (i < pickupList.Count)
                        {
                            PickupEntity pickup = pickupList[i];
                            if (!AttackPickup(pickup, tool, rectangle))
                            {
                                ++i;
                            }
                        }
                    }
                }
            }
        }

        public void AnimPlayEffect()
        {
            ToolEntity tool = mInventory.GetCurrentSelectTool();
            if (tool != null)
            {
                tool.PlayEffect();
            }
        }

        /// <summary>
        /// With a positive angle, the target must be closer than AttackDistance and within half the
        /// angle either side of Forward. A target in range but outside the angle can still be hit
        /// through the rectangle, while a target out of range returns false at once. Returns
        /// whether the hit killed the target.
        /// </summary>
        protected bool AttackPickup(PickupEntity pickup, ToolEntity tool, OrientedRectangle oRectangle)
        {
            if (!pickup.IsAttackAble(this))
            {
                return false;
            }

            Vector3 vTarget = pickup.Position;

            if (tool.AttackAngle > 0)
            {
                float distSqr = Vector3.SqrMagnitude(vTarget - Position);
                if (distSqr >= tool.AttackDistance * tool.AttackDistance)
                {
                    return false;
                }

                Vector3 vDirection = vTarget - Position;
                vDirection.y = 0;
                float angle = Vector3.Angle(Forward, vDirection);
                if (angle <= tool.AttackAngle / 2.0f)
                {
                    pickup.OnInteract(EInteractType.OnAttacked, this, tool);
                    return pickup.IsDead();
                }
            }

            Vector3 vOnGround = pickup.Position;
            vOnGround.y = this.Position.y;
            if (oRectangle != null && oRectangle.Contains(vOnGround))
            {
                pickup.OnInteract(EInteractType.OnAttacked, this, tool);
                return pickup.IsDead();
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Puts a carried building back where it was picked up and re-enables the inventory.
        /// Returns true when a building was being carried.
        /// </summary>
        public bool CancelBuildingPickup()
        {
            if (mHoldGroup.IsHoldingBuilding())
            {
                HoldEntity holdEntity = mHoldGroup.HoldList[0];
                mHoldGroup.Clear();
                Building building = holdEntity.GetComponent<Building>();
                if (building != null)
                {
                    building.PickUpRewind();
                    mInventory.SetActive(true);
                }
                return true;
            }
            return false;
        }

        #region Buff
        protected InteractBuffCarrierImp BuffCarrierImp;

        public List<InteractBuff> GetInteractBuffList()
        {
            return BuffCarrierImp.GetInteractBuffList();
        }

        public virtual void AddInteractBuff(uint buffID, EInteractBuffSource source, float fValueOverride = 0)
        {
            BuffCarrierImp.AddInteractBuff(buffID, source, fValueOverride);
        }

        public virtual void RemoveInteractBuff(InteractBuff buff)
        {
            BuffCarrierImp.RemoveInteractBuff(buff);
        }

        public virtual void RemoveInteractBuff(ushort buffDataID, EInteractBuffSource source)
        {
            BuffCarrierImp.RemoveInteractBuff(buffDataID, source);
        }

        /// <summary>
        /// Offline only: buff 2 recomputes max HP and buff 3 recomputes max SP.
        /// </summary>
        public virtual void OnBuffStarted(InteractBuff buff)
        {
            if (GameFacade.IsOnlineGame())
            {
                return;
            }
            //hp
            if (buff.BuffID == 2)
            {
                UpdateMaxHp();
            }
            //sp
            else if (buff.BuffID == 3)
            {
                UpdateMaxSp();
            }
        }

        public virtual void OnBuffStopped(InteractBuff buff)
        {
            if (GameFacade.IsOnlineGame())
            {
                return;
            }
            //hp
            if (buff.BuffID == 2)
            {
                UpdateMaxHp();
            }
            //sp
            else if (buff.BuffID == 3)
            {
                UpdateMaxSp();
            }
        }
        public virtual Transform GetTransform()
        {
            return CachedTransform;
        }

        /// <summary>
        /// Sends the text to the others and shows it above this player at once.
        /// </summary>
        public void GSTalk(string content)
        {
            message.C2S_RUDP_GSTalk gsTalk = new message.C2S_RUDP_GSTalk();
            gsTalk.Content = content;
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_GS_TALK, gsTalk, (int)message.ChannelType.ReliableSequenced);
            GSTalkLocal(content);
        }

        public void GSTalkLocal(string content)
        {
            GSTalkContent = content;
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.TIP_ACTIVE_3D, new object[] { ETipType.GSTalk, this });
        }

        #region ITipInfoProvider_GSTalk
        string GSTalkContent;
        public string TipGetContent()
        {
            return GSTalkContent;
        }
        #endregion

        #region ITipInfoProvider_Common
        public bool TipIsValid(ETipType tipType)
        {
            return true;
        }

        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            return GameFacade.GetLocalCamera().WorldToScreenPoint(GetCurrentPos());
        }
        #endregion

        #endregion

        #endregion

        #region Shovel

        public float maxRaiseDifficulty { get { return mMaxRaiseDifficulty; } }

        /// <summary>
        /// Level 1 marks lift charging as started and level 0 as stopped.
        /// </summary>
        void SendLiftChargeLevel(int level)
        {
            message.C2S_RUDP_Charge_Level req = new message.C2S_RUDP_Charge_Level();
            req.Level = (byte)level;
            // Lift levels go out with the raise charge code on the same channel as the use
            // charge.
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_RAISE_CHARGE_LEVEL, req, (int)message.ChannelType.ReliableSequenced);
        }

        #region Charging

        /// <summary>
        /// Box being lift-charged. While it is set, movement and rotation are frozen.
        /// </summary>
        public BoxElement BoxToRaise;
        bool CanRaise = false;
        private float mLiftChargeTimeAccumulator;
        void StartLiftingCharge(BoxElement boxToRaise)
        {
            this.BoxToRaise = boxToRaise;
            this.m_AnimComponent.PlayAnimation("Charge", false);
            this.m_AnimComponent.GetAnimator().SetBool("Crouch", true);
            this.ToggleChargeUpdate(true);

            GameFacade.DispatchEvent(EventID.BOX_ELEMENT_RAISE_CHARGE_START, new object[] { this });

            SendLiftChargeLevel(1);
            IsChargingStarted = true;
        }

        /// <summary>
        /// Adds lift time, capped by mMaxRaiseDifficulty, and turns CanRaise on once the time
        /// reaches the box's difficulty. Example: cap 2 and difficulty 1.5 unlock after 1.5 s,
        /// while a box harder than the cap never unlocks.
        /// </summary>
        void UpdateLiftingCharge(float deltaTime)
        {
            if (BoxToRaise == null)
            {
                return;
            }

            mLiftChargeTimeAccumulator = Mathf.Min(mMaxRaiseDifficulty, mLiftChargeTimeAccumulator + deltaTime);

            if (!CanRaise && mLiftChargeTimeAccumulator >= BoxToRaise.GetRaiseDifficulty())
            {
                CanRaise = true;
                this.PlayChargeLevelUpEfx();
                GameFacade.DispatchEvent(EventID.BOX_ELEMENT_RAISE_CHARGE, new object[] { this });
            }
        }

        /// <summary>
        /// Clears the charge and tells listeners, whether or not a charge was running.
        /// </summary>
        void ResetLiftingCharge()
        {
            CanRaise = false;
            BoxToRaise = null;
            mLiftChargeTimeAccumulator = 0;
            GameFacade.DispatchEvent(EventID.BOX_ELEMENT_RAISE_CHARGE_STOP);
            this.ToggleChargeUpdate(false);
        }

        public float GetLiftingChargeProgress()
        {
            return mLiftChargeTimeAccumulator;
        }
        #endregion
        #endregion

        #region Move To Command

        PathFind.PathFollower mPathFollower;
        TutorialJobBase mCommandJob;

        /// <summary>
        /// Finds a grid if none is set, then starts path following for a tutorial job. The follower
        /// component is added once and reused.
        /// </summary>
        public void Command_MoveTo(Vector3 target, TutorialJobBase job)
        {
            if (CurrentMatchGrid == null)
            {
                var newGrid = TSingleton<MatchGridManager>.instance.GetMatchGridByPos(Position);
                UpdateCurrentMatchGrid(newGrid);

                if (CurrentMatchGrid == null)
                {
                    BSLog.GeneralError("[Command_MoveTo]CurrentMatchGrid is null");
                    return;
                }
            }
            
            mCanActivateTrigger = true;
            mCommandJob = job;

            if(mPathFollower == null)
            {
                mPathFollower = this.gameObject.AddComponent<PathFind.PathFollower>();
                mPathFollower.Init(CurrentMatchGrid.mPathRequestManager);
            }
            mPathFollower.StartMove(target);
        }

        /// <summary>
        /// Returns true while the command keeps control. A controlled move ends when the follower
        /// is neither moving nor waiting on a request; the job is then notified and false is
        /// returned. Other job types keep control.
        /// </summary>
        protected bool TickCommand()
        {
            if (mCommandJob.GetJobType() == ETutorialJobType.Player_Move_Controlled)
            {
                m_AnimComponent.SetSpeed(mPathFollower.CurrentSpeed);

                if (!mPathFollower.IsMoving && !mPathFollower.HasPendingMoveRequest)
                {
                    mCommandJob.OnJobDone();
                    mCommandJob = null;
                    return false;
                }
            }
            return true;
        }

        public void InterruptCommand()
        {
            if (mCommandJob.GetJobType() == ETutorialJobType.Player_Move_Controlled)
            {
                mPathFollower.InterruptMoving();
                mCommandJob = null;
                m_AnimComponent.SetSpeed(0);
            }
        }
        #endregion

        /// <summary>
        /// The map ID is narrowed to a byte for the house lookup.
        /// </summary>
        private House GetCurrentHouse()
        {
            int mapID = CurrentMatchGrid.MapID;
            return Winter.FarmManager.instance.GetHouseByRoomMapID((byte)mapID);
        }

        public uint ServerTimeOnCreationInSeconds { get; set; }

        public void SetAnimHand(EToolHand handType)
        {
            m_AnimComponent.SetHandParam(handType);
        }

        #region Fishing
        public EFishingState FishingState
        {
            get
            {
                return m_FishingState;
            }
        }

        /// <summary>
        /// Fishing phases: None, Swing (charging), Cast, Fishing (bait in water), then Struggling
        /// or ShowFish, then back to None.
        /// </summary>
        protected EFishingState m_FishingState = EFishingState.None;
        /// <summary>
        /// Game time when the swing began. Withdrawing sets it to 0, and values at or below 0.1
        /// count as no charge.
        /// </summary>
        private float m_FishingStartTime;
        protected Vector3 m_vFishingPos;
        public uint FishResultItemID;
        public ushort HookFishGlobalID;
        /// <summary>
        /// Cast distance, worked out again on each local cast.
        /// </summary>
        protected float m_FishPoeDistance = 3f;
        private float m_MinChargeTime = 0.2f;
        private float m_MaxChargeTime = 2f;

        GameObject m_FishBait = null;
        /// <summary>
        /// The bait is created on first use and reused after that.
        /// </summary>
        GameObject FishBait
        {
            get
            {
                if (m_FishBait == null)
                {
                    m_FishBait = ResourceManager.instance.CreateResInstance<GameObject>(ResourceIDDef.TOOL_FISHINGDOBBER_0);
                }
                return m_FishBait;
            }
        }

        public bool HasHookedFish()
        {
            return (HookFishGlobalID != 0);
        }

        public bool IsFishHooked(ushort fishGID)
        {
            return (HookFishGlobalID == fishGID);
        }

        public Vector3 BaitPosition
        {
            get { return m_vFishingPos; }
        }

        /// <summary>
        /// Each state change also logs the cast cell or the catch.
        /// </summary>
        public virtual void SetFishingState(EFishingState state)
        {
            this.m_FishingState = state;

            this.LogFishingState();
        }
        private void LogFishingState()
        {
            if(m_FishingState == EFishingState.Cast)
            {
                MatchGrid.Cell cell = this.mFocusedGrid.GetCellByPosition(m_vFishingPos);
                if(cell != null)
                {
                    GameEventLogger.LogFishingStart(cell.x, cell.z);
                }
            } else if(m_FishingState == EFishingState.ShowFish)
            {
                GameEventLogger.LogFishingResult((ushort)this.FishResultItemID);
            }
        }
        /// <summary>
        /// A fire with a fishing rod advances the state machine. None swings (spending SP, with
        /// firing cleared), Swing casts, Cast waits, Fishing withdraws, Struggling reports a click,
        /// and ShowFish does nothing.
        /// </summary>
        protected virtual bool StartFire_Fishing(float chargeDuration)
        {
            if (!FarmManager.instance.IsFarmOwner(this))
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, new object[] { TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_FISHING") });
                return false;
            }
            switch (m_FishingState)
            {
                case EFishingState.None:
                    // Not Casting
                    // start charging
                    bool result = StartFire_Fishing_Swing();
                    IsFiring = false;
                    this.mActionType = EActionType.Fishing;
                    HookFishGlobalID = 0;

                    return result;
                case EFishingState.Swing:
                    // Charging
                    // stop charging
                    return StartFire_Fishing_Cast();
                case EFishingState.Cast:
                    // Waiting for fish
                    break;
                case EFishingState.Fishing:
                    // Hooked with fish
                    // cancel fishing
                    return StartFire_Fishing_Withdraw();
                case EFishingState.Struggling:
                    // fish are struggling
                    bool val = StartFire_Fishing_Struggle();
                    IsFiring = false;
                    return val;
                case EFishingState.ShowFish:
                    IsFiring = false;
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Locally hosted players pay SP equal to the rod's first weight value. When SP is short,
        /// it reports that and stops firing.
        /// </summary>
        bool Fishing_ConsumeSp()
        {
            if(IsLocalHosted)
            {
                //消费能量
                int weight = (int)mInventory.GetCurrentSelectTool().GetData().Weight[0];
                if (!ConsumeSp(weight))
                {
                    GameFacade.OnNotEnoughSp();
                    IsFiring = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Locks movement and inventory selection, and records the start time for the charge ratio.
        /// </summary>
        protected bool StartFire_Fishing_Swing()
        {
            if(!Fishing_ConsumeSp())
            {
                return false;
            }
            SetFishingState(EFishingState.Swing);
            if (IsLocalHosted)
            {
                m_UserControl.isPlayerControllerLocked = true;

                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.INVENTORY_SELECT_TOGGLE, new object[] { false });

                m_FishingStartTime = GameFacade.CurrentGameSimulationTimer().GameTime;

                GameFacade.DispatchEvent(EventID.PLAYER_CHARGE_START);
            }

            PlayAnimation("Fishing", 1f);

            ToggleChargeUpdate(true);

            return true;
        }

        protected bool StartFire_Fishing_Cast()
        {
            if (IsLocalHosted)
            {
                ToolEntity tool = mInventory.GetCurrentSelectTool();
                // Example: AttackWidth[0] of 4 with a charge ratio of 0.5 casts 2 + 2 = 4 units
                // ahead.
                m_FishPoeDistance = 2.0f + tool.GetData().AttackWidth[0] * this.GetChargeRatio();
            }

            SetFishingState(EFishingState.Cast);

            if (IsLocalHosted)
            {
                GameFacade.DispatchEvent(EventID.PLAYER_CHARGE_END);
            }

            PlayAnimation("Cast", 1f);
            ToggleChargeUpdate(false);

            return true;
        }

        /// <summary>
        /// Hides the bait, clears the charge start, unlocks the controls and tells the fishing
        /// manager when a fish was on the line, then plays the withdraw animation. In Struggling
        /// the state is kept for the minigame and only firing is cleared.
        /// </summary>
        protected bool StartFire_Fishing_Withdraw(ToolData toolData = null)
        {
            FishBait.SetActive(false);
            m_FishingStartTime = 0.0f;

            if (toolData == null)
            {
                ToolEntity tool = mInventory.GetCurrentSelectTool();
                toolData = tool.GetData();
            }

            if (IsLocalHosted)
            {
                m_UserControl.isPlayerControllerLocked = false;
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.INVENTORY_SELECT_TOGGLE, new object[] { true });
            }

            if (m_FishingState == EFishingState.Fishing)
            {
                if (!GameFacade.IsOnlineGame() || IsLocalHosted)
                {
                    FishingManager.instance.OnWithdrawPole(this);
                }
            }

            // For fishing minigame, need this info to show struggling ui
            if(FishingState != EFishingState.Struggling)
            {
                SetFishingState(EFishingState.None);
                StartInventoryAnim("Withdraw", toolData.Duration[0], toolData.CDDruation, toolData.QueueDuration);
            } else
            {
                IsFiring = false;
            }

            return true;
        }

        protected bool StartFire_Fishing_Struggle()
        {
            if (IsLocalHosted)
            {
                FishingManager.instance.OnStruggleFishpoleClick(this);
            }

            return true;
        }

        /// <summary>
        /// 渔夫动画效果函数
        /// </summary>
        public void FishingImmediately()
        {
            // Places the bait m_FishPoeDistance ahead. A spot off the grid, or one not fit for
            // fishing, forces a withdraw; otherwise the rod is cast.
            Debug.Log("Fishing animation effect");
            mActionType = EActionType.None;
            IsFiring = false;

            ToolEntity tool = mInventory.GetCurrentSelectItemBase() as ToolEntity;
            if (tool == null || tool.GetData().ToolType != EToolType.ETool_FishPole)
            {
                Debug.LogError("FishingImmediately without a fish pole");
                return;
            }

            m_vFishingPos = Position + Forward * m_FishPoeDistance;
            MatchGrid.Cell cell = mFocusedGrid.GetCellByPosition(m_vFishingPos);

            if (cell == null || !tool.IsTargetOperable(cell))
            {
                // 当前位置不能钓鱼
                if(cell == null)
                {
                    Debug.Log("FishingImmediately: cell is null");
                }else
                {
                    Debug.Log("FishingImmediately: cell is not proper for fishing, " + cell.groundType + ", " + cell.x + ", " + cell.z);
                }
                OnFishingForceWithdraw();
            }
            else
            {
                FishingCastFishPole();
            }
        }

        public void OnFishFled()
        {
            if(!GameFacade.IsOnlineGame() || IsLocalHosted)
            {
                if(FishingState != EFishingState.Fishing)
                {
                    return;
                } 
                Debug.Log("lost fish, withdraw fish pole");
                this.OnFishingForceWithdraw();
            }
        }

        /// <summary>
        /// Percentage of the 1.8 s charge window, capped at 100; 0.9 s of casting gives 50.
        /// </summary>
        public int GetChargeProgress()
        {
            if (m_FishingStartTime > 0.100f)
            {
                float casting = GameFacade.CurrentGameSimulationTimer().GameTime - m_FishingStartTime;
                return Mathf.Min((int)((casting / (m_MaxChargeTime - m_MinChargeTime)) * 100), 100);
            }
            return 0;
        }

        /// <summary>
        /// Same window as a ratio from 0 to 1, which stays 0 until casting passes the 0.2 s
        /// minimum. Example: 0.9 s gives 0.5 and 2.5 s gives 1.
        /// </summary>
        public float GetChargeRatio()
        {
            if(m_FishingStartTime > 0.1f)
            {
                float casting = GameFacade.CurrentGameSimulationTimer().GameTime - m_FishingStartTime;
                if (casting > m_MinChargeTime)
                {
                    return Mathf.Min((float)(casting / (m_MaxChargeTime - m_MinChargeTime)), 1.0f);
                }
            }
            return 0;
        }

        /// <summary>
        /// Local players are marked as firing, so the withdraw animation runs as an action that
        /// StopFire ends later.
        /// </summary>
        protected virtual void OnFishingForceWithdraw()
        {
            if(IsLocalHosted)
            {
                IsFiring = true;
            }

            SetFishingState(EFishingState.None);

            StartFire_Fishing_Withdraw();
        }

        protected virtual void FishingCastFishPole()
        {
            SetFishingState(EFishingState.Fishing);
            FishBait.transform.position = m_vFishingPos;
            FishBait.SetActive(true);

            PlayAnimation("Idle", 1f);

            // Online the game server sends which fish comes to the bait; offline the fishing
            // manager picks it.
            if (!GameFacade.IsOnlineGame() && IsLocalHosted)
            {
                FishingManager.instance.OnPoleCastOffline(this);
            }
        }

        EServerGroundType GetFishingWaterType()
        {
            MatchGrid.Cell cell = mFocusedGrid.GetCellByPosition(m_vFishingPos);
            return cell.svrgroundType;
        }

        /// <summary>
        /// Adds a weighted draw between 0 and 17 from a fixed table to a uniform value from 1 to 16
        /// (the int Random.Range excludes 17).
        /// </summary>
        protected uint RandFishLevel()
        {
            //等级生成
            float min = 0.0f;
            float max = 17.0f;
            bool mean = true;
            var dist = new[] { 1, 1, 2, 2, 3, 4, 6, 9, 6, 4, 3, 2, 2, 1 };
            uint fishLevelBase = (uint)BarnManager.instance.RandWithPossibilities(dist, min, max, mean);
            int fixLevel = UnityEngine.Random.Range(1, 17);
            fishLevelBase += (uint)fixLevel;
            return fishLevelBase;
        }

        /// <summary>
        /// 模拟钓到鱼，随机从表中生成一个产物
        /// </summary>
        public void DoCatchFish()
        {
            // Online, the server is asked to grant the catch. Offline, the fish goes into the
            // inventory, or is thrown out behind the player when it does not fit.
            FishingManager mgr = FishingManager.instance;
            EServerGroundType type = GetFishingWaterType();
            message.EFishType fishType = mgr.GetFishTypeBySvrGroundType(type);

            FishResultItemID = mgr.GenerateFishID(type);
            uint FishLevel = this.RandFishLevel();
            SetFishingState(EFishingState.ShowFish);

            if (GameFacade.IsOnlineGame())
            {
                message.C2S_RUDP_Fishing_Success_Req req = new message.C2S_RUDP_Fishing_Success_Req();
                req.FishItemDataID = (ushort)FishResultItemID;
                req.FishLevel = (byte)FishLevel;
                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_FISH_SUCCESS, req, (int)message.ChannelType.ReliableSequenced);
            }
            else
            {
                ItemEntity item = ItemManager.instance.CreateItem(FishResultItemID, this, 1, (byte)FishLevel);
                int index = GetInventory().AddItem(item);
                if(index == -1)
                {
                    if(CurrentMatchGrid != null)
                    {
                        PickupEntity pickupEntity = PickupEntity.CreatePickup(0, FishResultItemID, 1, item.LevelList.ToArray(), item.CountList.ToArray());
                        if (pickupEntity == null)
                        {
                            BSLog.GeneralError("[ItemEntity] OnDropFar failed!");
                            return;
                        }
                        pickupEntity.OwnerEntity = gameObject;
                        pickupEntity.OwnerPlayer = this;
                        Vector3 vFrom = GetHoldGroup().Position;
                        Vector3 vDirection = -Forward;
                        pickupEntity.ThrowOut(vFrom, vDirection, PickupEntity.EFallingType.Drop);
                    }
                }
                else
                {
                    OnFishSuccess(FishResultItemID, (byte)FishLevel);
                }
            }
        }

        /// <summary>
        /// Plays the success animation when the item data exists and the withdraw animation
        /// otherwise, then returns to None after one second.
        /// </summary>
        public void OnFishSuccess(uint fishItemID, byte fishLevel)
        {
            ItemData fishData = null;
            if(fishItemID > 0)
            {
                fishData = ItemManager.instance.GetItemData(fishItemID);
            }
            if (fishData != null)
            {
                PlayAnimation("FishSuccess", 1f);
            }
            else
            {
                PlayAnimation("Withdraw", 1f);
            }

            if (IsLocalHosted)
            {
                GameFacade.DispatchEvent(EventID.PLAYER_FISHING_END, new object[] { true, fishData, (uint)fishLevel });
            }

            StartCoroutine(ShowFishCoroutine());
        }

        IEnumerator ShowFishCoroutine()
        {
            yield return new WaitForSeconds(1f);
            SetFishingState(EFishingState.None);
        }

        public virtual void OnWildfishStruggling()
        {
            SetFishingState(EFishingState.Struggling);
            PlayAnimation("FishStruggle", 1f);
        }

        /// <summary>
        /// Acts only when the fish that ran away is the hooked one.
        /// </summary>
        public virtual void OnWildfishRunAway(ushort uniqueID)
        {
            if(IsFishHooked(uniqueID) == true)
            {
                if (GameFacade.IsOnlineGame() == true)
                {
                    message.C2S_RUDP_Fishing_Failed_Req req = new message.C2S_RUDP_Fishing_Failed_Req();
                    GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_FISH_FAILED, req, (int)message.ChannelType.ReliableSequenced);
                }
                OnFishFailed();
            }
        }

        public void OnFishFailed()
        {
            PlayAnimation("FishFail", 1f);

            if (IsLocalHosted)
            {
                GameFacade.DispatchEvent(EventID.PLAYER_FISHING_END, new object[] { false });
            }

            StartCoroutine(ShowFishCoroutine());
        }

        #endregion //Fishing Code

        /// <summary>
        /// IDs up to 9000 count as main tasks.
        /// </summary>
        public bool IsMainTask(int id)
        {
            return id <= 9000;
        }

        #region Task

        public PlayerTaskInfo TaskInfo
        {
            get
            {
                return mTaskInfo;
            }
        }

        public ushort GetMainTaskID()
        {
            return mTaskInfo.MainTaskID;
        }

        public string GetMainTaskName()
        {
            return TSingleton<LocManager>.instance.DoLoc("WTASK_NAME_" + GetMainTaskID().ToString());
        }

        public string GetMainTaskDescription()
        {
            return TSingleton<LocManager>.instance.DoLoc("WTASK_DESC_" + GetMainTaskID().ToString());
        }

        public void SetGameTask(ushort id)
        {
            if (IsMainTask(id))
            {
                SetMainTask(id);
            }
            else
            {                
            }
        }

        public void SetMainTask(ushort id)
        {
            mTaskInfo.MainTaskID = id;
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GAME_TASK_ADD, new object[] { });
        }

        /// <summary>
        /// An existing index is overwritten in place; any other index, negative ones included,
        /// appends. Example: with two tasks, index 5 adds a third.
        /// </summary>
        public void AddDailyTask(int index, ushort p1ID, byte p1Count, byte p1Level, ushort p2ID, byte p2Count, byte p2Level, ushort rewardGold, ushort rewardExp)
        {
            if (index >= 0 && index < mTaskInfo.DailyTasks.Count)
            {
                SingleDailyTask task = mTaskInfo.DailyTasks[index];
                task.P1ID = p1ID; task.P2ID = p2ID;
                task.P1Count = p1Count; task.P2Count = p2Count;
                task.P1Level = p1Level; task.P2Level = p2Level;
                task.RewardGold = rewardGold; task.RewardExp = rewardExp;
            }
            else
            {
                SingleDailyTask task = new SingleDailyTask(p1ID, p1Count, p1Level, p2ID, p2Count, p2Level, rewardGold, rewardExp);
                mTaskInfo.DailyTasks.Add(task);
            }
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GAME_TASK_ADD, new object[] { });
        }

        public void RemoveDailyTask(int idx)
        {
            mTaskInfo.DailyTasks.RemoveAt(idx);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.GAME_TASK_ADD, new object[] { });
        }

        public int GetDailyTaskForceRefreshTokenCount()
        {
            return mTaskInfo.ForceRefreshTokenCount;
        }

        public void SetDailyTaskForceRefreshTokenCount(int count)
        {
            mTaskInfo.ForceRefreshTokenCount = count;
        }

        /// <summary>
        /// Every consume entry and every check entry must be present in the required count and
        /// level; the parallel arrays share indices.
        /// </summary>
        public bool IsMainTaskReadyToFinish()
        {
            GameTaskData mainTask = ConfigDataManager.instance.GetDataItemById<GameTaskData>(mTaskInfo.MainTaskID);
            if(mainTask.ContentConsumeIDArray.Length > 0)
            {
                for(int i=0; i<mainTask.ContentConsumeIDArray.Length; ++i)
                {
                    ushort itemID = mainTask.ContentConsumeIDArray[i];
                    int count = mainTask.ContentConsumeCountArray[i];
                    byte level = mainTask.ContentConsumeLevelArray[i];
                    if(!mInventory.ContainsItem(itemID, (uint)count, level, true))
                    {
                        return false;
                    }
                }
            }
            if(mainTask.ContentCheckIDArray.Length > 0)
            {
                for (int i = 0; i < mainTask.ContentCheckIDArray.Length; ++i)
                {
                    ushort itemID = mainTask.ContentCheckIDArray[i];
                    int count = mainTask.ContentCheckCountArray[i];
                    byte level = mainTask.ContentCheckLevelArray[i];
                    if (!mInventory.ContainsItem(itemID, (uint)count, level, true))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A part ID of 0 means that part has no requirement.
        /// </summary>
        public bool IsDailyTaskReadyToFinish(int taskIdx)
        {
            SingleDailyTask task = mTaskInfo.DailyTasks[taskIdx];
            if(task.P1ID > 0)
            {
                if(!mInventory.ContainsItem(task.P1ID, task.P1Count, task.P1Level, true))
                {
                    return false;
                }
            }

            if (task.P2ID > 0)
            {
                if (!mInventory.ContainsItem(task.P2ID, task.P2Count, task.P2Level, true))
                {
                    return false;
                }
            }

            return true;
        }

        public void FinishMainTask()
        {
            message.C2S_RUDP_MAIN_TASK_NTF req = new message.C2S_RUDP_MAIN_TASK_NTF();
            req.TaskID = mTaskInfo.MainTaskID;
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_FINISH_MAIN_TASK, req, (int)message.ChannelType.ReliableSequenced);
        }

        public void FinishDailyTask(int taskIdx)
        {
            message.C2S_RUDP_DAILY_TASK_NTF req = new message.C2S_RUDP_DAILY_TASK_NTF();
            req.DailyTaskIndex = (byte)taskIdx;
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_FINISH_DAILY_TASK, req, (int)message.ChannelType.ReliableSequenced);
        }

        public void RefreshDailyTask(int taskIdx)
        {
            message.C2S_RUDP_DAILY_TASK_NTF req = new message.C2S_RUDP_DAILY_TASK_NTF();
            req.DailyTaskIndex = (byte)taskIdx;
            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_REFRESH_DAILY_TASK, req, (int)message.ChannelType.ReliableSequenced);
        }

        #endregion
        
        #region Unlock Items and Chem Reactions

        HashSet<ushort> UnlockedItemIDs = new HashSet<ushort>();
        HashSet<ushort> UnlockedChemReactionIDs = new HashSet<ushort>();

        public bool IsItemUnlocked(ushort itemID)
        {
            return UnlockedItemIDs.Contains(itemID);
        }

        /// <summary>
        /// Replaces the whole set, dropping duplicate IDs.
        /// </summary>
        public void InitUnlockedItemIDs(ushort[] ids)
        {
            UnlockedItemIDs = new HashSet<ushort>(ids);
        }

        public ushort[] GetUnlockedItemIDsArray()
        {
            ushort[] result = new ushort[UnlockedItemIDs.Count];
            UnlockedItemIDs.CopyTo(result);
            return result;
        }

        public void UnlockItem(ushort id)
        {
            if (!UnlockedItemIDs.Contains(id))
            {
                UnlockedItemIDs.Add(id);
            }
        }

        public bool IsChemReactionUnlocked(ushort chemReactionID)
        {
            return UnlockedChemReactionIDs.Contains(chemReactionID);
        }

        public void InitUnlockedChemReactionIDs(ushort[] ids)
        {
            UnlockedChemReactionIDs = new HashSet<ushort>(ids);
        }

        public ushort[] GetUnlockedChemReactionIDsArray()
        {
            ushort[] result = new ushort[UnlockedChemReactionIDs.Count];
            UnlockedChemReactionIDs.CopyTo(result);
            return result;
        }

        public void UnlockChemReaction(ushort id)
        {
            if (!UnlockedChemReactionIDs.Contains(id))
            {
                UnlockedChemReactionIDs.Add(id);
            }
        }


        /// <summary>
        /// Item whose data defines seed charging. GetChargeDefItemDataBase uses the seed's own data
        /// when no item has this ID.
        /// </summary>
        public ushort SeedChargeDefItemID = 0xFFFF;

        #endregion

        /// <summary>
        /// Movement state shared with the behaviour tree through its working data. SimWalking reads
        /// MovingDirection and HSpeed and writes Velocity.
        /// </summary>
        public class PhysXData
        {
            public EPhysXState PhysXState;
            public Vector3 MovingDirection;
            public float VSpeed;
            public float HSpeed;
            public Vector3 Velocity;
            public bool IsCrouching;

            public PhysXData()
            {
                PhysXState = EPhysXState.Walking;
                MovingDirection = Vector3.zero;
                HSpeed = 0f;
                VSpeed = 0f;
                Velocity = Vector3.zero;
                IsCrouching = false;
            }
        }

        /// <summary>
        /// Values rise through an action, so a test of at least EQueue covers both the queue and
        /// the interruptable stage.
        /// </summary>
        protected enum EActionAnimStage
        {
            ENone = -1,
            EStarted = 0,
            ECD = 1,
            EQueue = 2,
            EInterruptable = 3,
        }

        protected enum EActionType
        {
            None = -1,
            Drop = 0,
            DropFar = 1,
            Pick = 2,
            Collect = 3,
            Use = 4,
            FreeHand = 5,
            Fishing = 6,
        }

        public enum EFireType
        {
            None = -1,
            DropPick = 0,
            Use = 1,
            Fishing = 2,
        }

        public enum EFishingState
        {
            None = 0,
            Swing = 1,
            Cast = 2,
            Fishing = 3,
            Struggling = 4,
            ShowFish = 5,
        }
    }
}
