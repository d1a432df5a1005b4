/*
 * Turns a grid cell into a hoed field that can hold one plant (the BoxElement content) and reverts
 * the cell to grass when the field dies. While the field is empty and the game is offline, a
 * one-shot countdown of the configured field lifetime kills it; spawning a plant stops the
 * countdown, and a plant's death restarts it. Watering and fertilizing add interaction buffs; buff
 * ID 1 or 5 sets the watered flag and swaps the field between its dry and wet materials.
 * Interactions make the plant sway through a shader property, and a once-per-second poll raises
 * the crop-status tip.
 */
using System.Collections;
using COW;
using SolneZa;
using UnityEngine;

namespace Winter
{
    public class Field : BoxElement, ITipInfoProvider_CropBasic, ITipInfoProvider_CropStatus, ITipInfoProvider_UseTip, ITipInfoProvider_Common
    {
        #region Instance members

        /// <summary>
        /// Renderer whose shared material at creation is kept as the dry material; UpdateDryColor
        /// does nothing when this is unassigned.
        /// </summary>
        public Renderer FieldRenderer;
        public Material WetMaterial;
        public Color DryTintColor = new Color(0.5f, 0.5f, 0.5f);
        public Color WetTintColor = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Filled by CreateField from FieldRenderer.sharedMaterial and restored whenever the field
        /// turns dry.
        /// </summary>
        protected Material mDryMaterial;
        // 是否是空地
        public bool IsDummy = false;
        /// <summary>
        /// Seconds the field may stay empty before Tick kills it, read from the game config in
        /// OnAwake.
        /// </summary>
        protected float mLifeTime;
        /// <summary>
        /// Game time recorded each time StartTick starts a countdown.
        /// </summary>
        protected float mLastStartLifeTime;
        // 相当于Field 的WS，有Plant之后关掉。
        protected IEnumerator mTickCoroutine;

        /// <summary>
        /// Field level; it selects the plant's spawn scale and is what the basic crop tip shows.
        /// </summary>
        protected byte mLevel = 1;

        /// <summary>
        /// Set through SetFading. While true, the sway writes _IdleScale straight onto the plant
        /// renderer's material and leaves the material assignment alone.
        /// </summary>
        protected bool mIsFading = false;
        protected bool mWatered = false;

        protected IEnumerator mDryCoroutine;

        protected InteractBuff mIrrigateBuff;

        /// <summary>
        /// True while AffectedAnimationTick runs, so at most one sway runs at a time.
        /// </summary>
        protected bool mPlayingGPUAnim = false;

        /// <summary>
        /// These three are captured in OnStageChanged: the plant renderer, its shared material, and
        /// a copy of it that the sway edits so the shared material's _IdleScale is not changed.
        /// </summary>
        protected Renderer mPlantRenderer;
        private Material mOldMaterial;
        private Material mInteractedMaterial;

        // For tips
        private bool TipIsFieldStatusShown = false;

        /// <summary>
        /// Lifetime in seconds that the countdown waits while the field is empty.
        /// </summary>
        public float LifeTime
        {
            get{return mLifeTime;}
        }

        /// <summary>
        /// The plant is the base class's content, so setting Plant also changes what Content
        /// returns.
        /// </summary>
        public InteractEntity Plant
        {
            get{return mContent;}
            set{mContent = value;}
        }

        /// <summary>
        /// Kept in step with the buffs: true after buff 1 or 5 is added and false after either is
        /// removed.
        /// </summary>
        public bool IsWatered()
        {
            return mWatered;
        }

        public byte Level
        {
            get
            {
                return mLevel;
            }
            set
            {
                mLevel = value;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Offline the empty-field countdown starts on wake; online no countdown is started here.
        /// Tiles do not block movement until a plant's blocker state is copied in.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();

            GameModeConfig gconfig = GameFacade.GetGameConfig();
            mLifeTime = gconfig.FieldLifeTime;
            IsBlocker = false; 

            if(!GameFacade.IsOnlineGame()){
                StartTick();
            }
        }

        /// <summary>
        /// Multiplies the plant's current mesh-container scale by a factor picked by mLevel. The
        /// harvest item's own scale table is used first, then the tree table, then the default one.
        /// Because it multiplies, each call compounds with the scale already applied: two calls
        /// with a factor of 1.2 leave the mesh at 1.44. It returns quietly when the plant has no
        /// mesh container.
        /// </summary>
        void UpdateScaleByLevel(InteractEntity _Plant)
        {
            GameModeConfig gconfig = GameFacade.GetGameConfig();
            Transform mesh_container = TransformComponent.GetMeshContainer(_Plant.gameObject);
            if(mesh_container == null) return;

            if(_Plant.HarvestItemID > 0)
            {
                ItemData idata = ItemManager.instance.GetItemData((uint)_Plant.HarvestItemID);
                float scale_weight = idata.GetSpawnScale(mLevel);
                mesh_container.localScale *= scale_weight;
            }
            else if(IsTreeField())
            {
                float factor = gconfig.GetTreesSpawnScale(mLevel);
                mesh_container.localScale *= factor;
            }
            else
            {
                float factor = gconfig.GetDefaultSpawnScale(mLevel);
                mesh_container.localScale *= factor;
            }
        }

        /// <summary>
        /// Listener registered in PreContentSpawn and run on every stage change. It copies the
        /// blocker state, rescales the mesh, and captures the new stage's renderer and material
        /// again, so the sway always uses the current stage's material. Trees whose stage has no
        /// pick-up capacity get a random yaw between -45 and 45 degrees.
        /// </summary>
        public void OnStageChanged(InteractEntity _Plant, params object[] data)
        {
            this.SetIsBlocker(Plant.IsBlocker);
            UpdateScaleByLevel(_Plant);

            mPlantRenderer = _Plant.GetComponentInChildren<Renderer>();
            mOldMaterial = mPlantRenderer.sharedMaterial;
            mInteractedMaterial = new Material(mOldMaterial);

            if(IsTreeField() && _Plant.CurrentStage.mStageDefData.PickUpHolderCapacity <= 0)
            {
                var mesh_container = TransformComponent.GetMeshContainer(_Plant.gameObject);
                mesh_container.Rotate(Vector3.up, Random.Range(-45f, 45f));
            }
        }

        public override void InitElementType()
        {
            this.mType = EBoxElementType.PlantField;
        }

        /// <summary>
        /// Starts the tip poll, which runs for the rest of the field's life.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            IsBlocker = false;

            #region Tip 显示收集系统
            StartCoroutine(UpdateTipsCoroutine());
            #endregion
        }

        /// <summary>
        /// Once per second, dispatches TIP_ACTIVE for the crop-status tip when a non-tree plant
        /// needs it. The flag makes sure it is sent only once; TipIsValid clears the flag when the
        /// status becomes invalid, so the tip can be sent again later.
        /// </summary>
        private IEnumerator UpdateTipsCoroutine()
        {
            while(true)
            {
                if(!this.TipIsFieldStatusShown && this.Plant != null && Plant.GetInteractEntityType() != EInteractEntityType.ETree && this.TipIsValid(ETipType.CropStatus))
                {
                    this.TipIsFieldStatusShown = true;
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_ACTIVE, ETipType.CropStatus, this);
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// One-shot countdown: waits mLifeTime seconds of scaled game time, then kills the field.
        /// StopTick cancels it before it expires.
        /// </summary>
        private IEnumerator Tick()
        {
            yield return new WaitForSeconds(mLifeTime);
            Die();
        }

        /// <summary>
        /// Turns the cell back to grass before the base death runs. Dummy fields report the change
        /// as Grow and real fields as Operated.
        /// </summary>
        public override void Die()
        {
            if(IsDummy)
            {
                mOwnerGrid.GrassMgr.CellGroundChange(mGridX, mGridZ, EGroundType.EGrass, EServerGroundChangeReason.Grow);
            }
            else
            {
                mOwnerGrid.GrassMgr.CellGroundChange(mGridX, mGridZ, EGroundType.EGrass, EServerGroundChangeReason.Operated);
            }

            base.Die();
        }

        /// <summary>
        /// Subscribes to the plant's stage changes while the content is being spawned, so the
        /// listener is already in place when OnContentSpawn runs.
        /// </summary>
        public override void PreContentSpawn(InteractEntity interactEntity)
        {
            base.PreContentSpawn(interactEntity);

            Plant.AddEventListener(EInteractEventType.EOnChangeStage, OnStageChanged);
        }

        /// <summary>
        /// A planted field must not expire, so the empty-field countdown is cancelled here.
        /// </summary>
        public override void OnContentSpawn(InteractEntity interactEntity)
        {
            base.OnContentSpawn(interactEntity);

            StopTick();
        }

        /// <summary>
        /// Dummy fields fall back to base handling. A real field forgets its plant and restarts the
        /// countdown, so it turns back to grass after mLifeTime seconds unless it is replanted. Any
        /// sway still running is then stopped, because it drives the dead plant's renderer.
        /// </summary>
        public override void OnContentDead(InteractEntity interactEntity, params object[] data)
        {
            if(IsDummy)
            {
                base.OnContentDead(interactEntity, data);
            }
            else
            {
                Plant = null;
                StartTick();
            }

            if(mPlayingGPUAnim && mAffectedAnimationCoroutine != null)
            {
                StopCoroutine(mAffectedAnimationCoroutine);
                mAffectedAnimationCoroutine = null;
                mPlayingGPUAnim = false;
            }
        }

        /// <summary>
        /// Offline only, and never on dummy fields. If buff 5 is active, watering replaces it only
        /// when its remaining time is no longer than buff 1's configured lifetime. For example, 40
        /// s left against 60 s stops buff 5 and adds buff 1, while 90 s left leaves buff 5 in place
        /// and does nothing.
        /// </summary>
        public void OnIrrigated(ItemBase item)
        {
            if(IsDummy)
            {
                return;
            }

            if(GameFacade.IsOnlineGame())
            {
                return;
            }

            var buff = BuffCarrierImp.TryGetBuff(5, EInteractBuffSource.NotSet);
            if(buff != null)
            {
                // 获取Buff的初始事件
                var buffData = ConfigDataManager.instance.GetDataItemById<BuffData>(1);
                if(buff.LifeTimeLeftS <= buffData.LifeTime)
                {
                    buff.BuffStop();
                }
                else
                {
                    return;
                }
            }

            AddInteractBuff(1, EInteractBuffSource.NotSet);
        }

        /// <summary>
        /// Returns false when nothing is applied (dummy field, online game, or an item with no
        /// buff), and OnInteract passes that on as unhandled. Applying buff 5 first stops an active
        /// buff 1, so the two watering buffs never stack.
        /// </summary>
        protected bool OnFertilize(ItemBase item)
        {
            if(IsDummy)
            {
                return false;
            }

            if(GameFacade.IsOnlineGame())
            {
                return false;
            }

            ItemEntity it = item as ItemEntity;
            ItemData idata = it.GetData();
            if(idata.BuffID <= 0)
            {
                return false;
            }

            if(idata.BuffID == 5)    //粪肥换属性水
            {
                var buff = BuffCarrierImp.TryGetBuff(1, EInteractBuffSource.NotSet);
                if(buff != null)
                {
                    buff.BuffStop();
                }
            }

            AddInteractBuff(idata.BuffID, EInteractBuffSource.NotSet);
            return true;
        }

        /// <summary>
        /// Dry always puts back the captured dry material. Wet switches only when a WetMaterial is
        /// assigned; otherwise the current material stays.
        /// </summary>
        protected void UpdateDryColor(bool dry)
        {
            if(FieldRenderer == null)
            {
                return;
            }
            if(dry)
            {
                this.FieldRenderer.material = mDryMaterial;
            }
            else
            {
                if(WetMaterial != null)
                {
                    this.FieldRenderer.material = WetMaterial;
                }
            }
        }

        /// <summary>
        /// Cancels the pending countdown, then kills the field at once.
        /// </summary>
        public void OnKill()
        {
            StopTick();
            Die();
        }

        /// <summary>
        /// Stops any running countdown first, so only one exists and each restart waits the full
        /// mLifeTime again.
        /// </summary>
        protected void StartTick()
        {
            StopTick();
            mLastStartLifeTime = GameFacade.CurrentGame.GameTimer.GameTime;
            mTickCoroutine = Tick();
            StartCoroutine(mTickCoroutine);
        }

        /// <summary>
        /// Safe to call repeatedly; it does nothing when no countdown is held.
        /// </summary>
        protected void StopTick()
        {
            if(mTickCoroutine != null)
            {
                StopCoroutine(mTickCoroutine);
                mTickCoroutine = null;
            }
        }

        /// <summary>
        /// When the base spawn fails, this returns null. On success the cell is marked as hoed
        /// ground and the countdown is stopped, because a scene-spawned field starts with its
        /// content.
        /// </summary>
        public override InteractEntity SceneSpawn(MatchGrid grid, ushort eliteItemID = 0)
        {
            if(!base.SceneSpawn(grid, eliteItemID))
            {
                return null;
            }

            MatchGrid.Cell cell = grid.GetCellWithGridCoord(mGridX, mGridZ);
            grid.GrassMgr.CellGroundChange(mGridX, mGridZ, EGroundType.EHoedField, EServerGroundChangeReason.Grow);

            StopTick();

            return Plant;
        }

        /// <summary>
        /// Offline, irrigating always grants character skill XP and counts as handled, even when
        /// OnIrrigated returns early. A pickaxe only kills an empty field, and fertilizing is
        /// handled only if a buff was applied. The forced sway and the base handling run for every
        /// interaction, online too, and the result is true if either part handled it.
        /// </summary>
        public override bool OnInteract(EInteractType interaction, Player p, ItemBase item = null)
        {
            bool handled = false;
            if(!GameFacade.IsOnlineGameFlag)
            {
                if(interaction == EInteractType.OnIrrigate)
                {
                    p.SkillSet.AddSkillExp((int)EPlayerSkillType.Character, GameFacade.GetGameConfig().CharSkillGain_Irrigate);
                    OnIrrigated(item);
                    handled = true;
                }
                else if(interaction == EInteractType.OnPickaxe)
                {
                    if(Content == null)
                    {
                        Die();
                        handled = true;
                    }
                }
                else if(interaction == EInteractType.OnFertilize)
                {
                    handled = OnFertilize(item);
                }
            }

            PlayAffectedAnimation(p, true);

            var baseRes = base.OnInteract(interaction, p, item);
            return baseRes || handled;
        }

        /// <summary>
        /// Players who are not the farm owner can collect only inside a friend zone; otherwise they
        /// are refused, with floating text when showTip is set. The base check runs without its own
        /// tip. An empty hand or an item of type NONE is allowed, but any other held item must
        /// match the plant's harvest item ID.
        /// </summary>
        public override bool CanCollect(Player p, ItemBase itemInHand, bool showTip = false)
        {
            if(!FarmManager.instance.IsFarmOwner(p) && !p.IsInFriendZone)
            {
                if(showTip)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, 
                        LocManager.instance.DoLoc("WTXT_NOT_HOST_ITEM"));
                }
                return false;
            }
            if(!base.CanCollect(p, itemInHand, false))
            {
                return false;
            }
              
            if(itemInHand != null && itemInHand.GetItemType() != EItemType.NONE && itemInHand.GetDataID() != Plant.HarvestItemID)
            {
                return false;
            }

            return true;
        }

        #endregion

        IEnumerator mAffectedAnimationCoroutine;

        /// <summary>
        /// Does nothing without a plant or when the field is inactive. An unforced call also needs
        /// a squared player speed of at least 0.02, and no call starts a second sway while one is
        /// running.
        /// </summary>
        public void PlayAffectedAnimation(Player p, bool force = false)
        {
            if(Plant == null || !gameObject.activeInHierarchy)
            {
                return;
            }

            if(!force)
            {
                float sqrMag = p.GetVelocity().sqrMagnitude;
                // 这个数Move的门槛，每帧移动0.141个单位
                if(sqrMag < 0.02)
                {
                    return;
                }
            }

            if(mPlayingGPUAnim)
            {
                return;
            }
            mAffectedAnimationCoroutine = AffectedAnimationTick();
            StartCoroutine(mAffectedAnimationCoroutine);
        }

        /// <summary>
        /// Raises _IdleScale from 0 to 0.1 at 0.8 per second (about 0.125 s), holds for 0.6 s, then
        /// lowers it back to 0 at 0.15 per second (about 0.67 s). At 60 fps that is roughly 8
        /// frames up and 40 frames down. Unless the plant is fading, its original shared material
        /// is then put back.
        /// </summary>
        IEnumerator AffectedAnimationTick()
        {
            mPlayingGPUAnim = true;

            float scale = 0f;
            while(scale < 0.1f)
            {
                if(mIsFading)
                {
                    mPlantRenderer.material.SetFloat("_IdleScale", scale);
                }
                else
                {
                    if(mPlantRenderer.material != mInteractedMaterial)
                    {
                        mPlantRenderer.material = mInteractedMaterial;
                    }
                    mInteractedMaterial.SetFloat("_IdleScale", scale);
                }
                if(scale < 0.1f) scale += Time.deltaTime * 0.8f;
                yield return null;
            }
            yield return new WaitForSeconds(0.6f);
            scale = 0.1f;
            while(scale > 0f)
            {
                if(mIsFading)
                {
                    mPlantRenderer.material.SetFloat("_IdleScale", scale);
                }
                else
                {
                    if(mPlantRenderer.material != mInteractedMaterial)
                    {
                        mPlantRenderer.material = mInteractedMaterial;
                    }
                    mInteractedMaterial.SetFloat("_IdleScale", scale);
                }

                scale -= Time.deltaTime * 0.15f;
                yield return null;
            }

            if(!mIsFading)
            {
                mPlantRenderer.material = mOldMaterial;
            }
            mPlayingGPUAnim = false;
        }

        public void SetFading(bool fading)
        {
            mIsFading = fading;
        }

        public bool IsTreeField()
        {
            if(Plant == null) return false;
            return Plant.GetInteractEntityType() == EInteractEntityType.ETree;
        }

        /// <summary>
        /// 根据土地属性创建新的Asset实例
        /// </summary>
        /// <param name="globalUniqueID"> 服务器全局唯一ID </param>
        /// <param name="ownerGrid"> 所属Grid的引用 </param>
        /// <param name="vPos"> 所在世界中的位置 </param>
        /// <param name="bEmpty"> 是否是空土地（提供给删除土地功能） </param>
        /// <param name="spawnEffect"> 是否播放生成效果 </param>
        public static Field CreateField(ushort globalUniqueID, MatchGrid ownerGrid, Vector3 vPos, bool bEmpty = false, bool spawnEffect = true)
        {
            // gen instance
            ResourceID resID = bEmpty ? ResourceIDDef.INGAME_WINTER_FIELD_EMPTY : ResourceIDDef.INGAME_WINTER_FIELD;
            // The prefab is chosen by bEmpty and instantiated under the owner grid's transform.
            GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(resID, ownerGrid.CachedTransform);

            Field field = go.GetComponent<Field>();
            field.Position = vPos;
            field.IsDummy = bEmpty;

            // server unique id
            field.GlobalUniqueID = globalUniqueID;

            // register to grid
            bool bRegSucc = field.RegisterGrid(ownerGrid);
            // If grid registration fails, the new instance is destroyed and the caller gets null.
            if(!bRegSucc)
            {
                BSLog.GeneralError("[Field] CreateField failed! {0}", vPos);
                UnityEngine.Object.Destroy(go);
                return null;
            }

            // set field state
            if(!bEmpty && spawnEffect)
            {
                // Only non-empty fields created with spawnEffect play the hoe animation, effect
                // and sound.
                PlayFieldSpawnEffect(field);
            }

            if(ownerGrid == null || ownerGrid.GrassMgr == null)
            {
                BSLog.GeneralError("[CreateField]{0}", globalUniqueID);
                return null;
            }
            // Marks the field's cell as hoed ground on the grid.
            ownerGrid.GrassMgr.CellGroundChange(field.mGridX, field.mGridZ, EGroundType.EHoedField, EServerGroundChangeReason.Grow);

            if(field.FieldRenderer != null)
            {
                // The prefab's shared material is captured as the dry look, so
                // UpdateDryColor(true) can restore it after watering.
                field.mDryMaterial = field.FieldRenderer.sharedMaterial;
            }

            return field;
        }

        /// <summary>
        /// Plays the animator's spawn state, places a pooled field-spawn effect at the field, and
        /// plays the hoe sound there.
        /// </summary>
        public static void PlayFieldSpawnEffect(Field field)
        {
            Animator ani = field.GetComponent<Animator>();
            ani.Play("spawn");

            GameObject effGO = ResourceManager.instance.PoolGetRes(ResourceIDDef.EFFECT_FIELD_SPAWN, false) as GameObject;
            effGO.transform.position = field.Position;
            CommonEffect eff = effGO.GetComponent<CommonEffect>();
            eff.Play();
            AudioManager.instance.Play3DShot(ResourceIDDef.SFX_HOE, field.Position);
        }
        ///---------ITipInfoProvider_CropBasic
        public override bool TipIsValid(ETipType tipType)
        {
            // Without a local player, no tip of any kind is valid.
            Player p = GameFacade.CurrentLocalPlayer();
            if(p == null)
            {
                return false;
            }

            switch(tipType)
            {
                case ETipType.CropBasic:
                    return p.IsIdleLong() && p.IsFocusedOn(this);
                case ETipType.UseTip:
                    // A use tip also needs a valid tool, which TipGetToolDataID gives only for
                    // dummy fields with a grown plant.
                    return p.IsIdleLong() && p.IsFocusedOn(this) && TipGetToolDataID() != EToolType.ETool_Invalid;
                case ETipType.CropStatus:
                {
                    // The crop-status tip needs a visible plant and a status other than None.
                    bool result = Plant != null && Plant.IsRendererVisible() && TipGetStatus() != ETipCropStatus.None;
                    // Clearing the flag here lets UpdateTipsCoroutine send the tip again once the
                    // status becomes valid again.
                    if (!result) TipIsFieldStatusShown = false;

                    return result;
                }
            }
            return false;
        }

        public string TipGetName()
        {
            // An empty field gives an empty name.
            return Plant != null ? Plant.GetLocalizedName() : string.Empty;
        }

        public int TipGetLevel()
        {
            return Level;
        }


        ///---------ITipInfoProvider_CropStatus
        public ETipCropStatus TipGetStatus()
        {
            // WaterPlease only when the field is dry, has a plant, and that plant cannot be
            // collected yet; every other case is None.
            if(!mWatered && Plant != null && !CanCollect())
            {
                return ETipCropStatus.WaterPlease;
            }
            return ETipCropStatus.None;
        }


        ///---------ITipInfoProvider_UseTip
        public override EToolType TipGetToolDataID()
        {
            EToolType type = EToolType.ETool_Invalid;
            // Starts from invalid, so only a dummy field whose content has left its start stage
            // asks for the axe.
            if(type == EToolType.ETool_Invalid && IsDummy && mContent != null && !mContent.IsInStartStage()) {type = EToolType.ETool_Axe;} // 砍树

            return type;
        }

        public override void AddInteractBuff(uint buffID, EInteractBuffSource source, float fValueOverride = 0f)
        {
            // The base adds the buff first; buff 1 or 5 then marks the field wet, switches to the
            // wet material and recomputes the plant's next harvest time.
            base.AddInteractBuff(buffID, source, fValueOverride);

            if(buffID == 1 || buffID == 5) // 浇水/暴风骤雨
            {
                mWatered = true;
                // 改变土地颜色
                UpdateDryColor(false);

                // 更新第一次收获时间
                if(Content != null)
                {
                    Content.CacheNextHarvestTime();
                }
            }
        }

        public override void RemoveInteractBuff(InteractBuff buff)
        {
            // Removing either buff 1 or buff 5 makes the field dry again, even when the other
            // watering buff was added earlier.
            base.RemoveInteractBuff(buff);
            if(buff.BuffID == 1 || buff.BuffID == 5) // 浇水/暴风骤雨
            {
                mWatered = false;
                // 改变土地颜色
                UpdateDryColor(true);

                // 更新第一次收获时间
                if(Content != null)
                {
                    Content.CacheNextHarvestTime();
                }
            }
        }
    }
}
