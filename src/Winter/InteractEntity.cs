/*
 * Runs one interactable world object as a chain of stages. Spawn creates one inactive child
 * InteractStage per StageData, and GotoStage unloads the current stage and then loads the next
 * one, with mCurrentStage at -1 in between. While a stage has life time left, a coroutine counts
 * it down at the holder's grow speed and, offline, fires OnGrow when it runs out. OnInteract
 * passes interactions to the current stage, and listeners registered per EInteractEventType hear
 * about spawn, stage changes, interactions, collisions, triggers and death. For Field holders,
 * CacheNextHarvestTime walks ahead along the grow chain to cache the seconds until the next
 * harvest, and GetNextHarvestTime ages that cache by game time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using SolneZa;
using TsiU;
using COW;

namespace Winter
{
    /// <summary>
    /// Definitions come from InteractEntityManager by mDataID. Most gameplay properties below read
    /// CurrentStage, which indexes mStages with mCurrentStage, so they throw while it is -1.
    /// </summary>
    public class InteractEntity : SolneZa.Entity
    {
        //Attention: when modified EInteractEventType also modify InteractEntity.mInteractEvents's size
        public delegate void InteractEvent(InteractEntity interactEntity, params object[] data);

        /// <summary>
        /// Equals ushort.MaxValue.
        /// </summary>
        public static ushort InvalidID = 65535;

        /// <summary>
        /// Set from outside. The grow coroutine reads its grow speed, and harvest times are cached
        /// only when it is a Field.
        /// </summary>
        public IInteractEntityHolder EntityHolder;

        protected ushort mDataID;
        protected string mName;

        protected List<InteractStage> mStages = new List<InteractStage>();
        /// <summary>
        /// Index into mStages, or -1 in three cases: before the first stage starts, between
        /// EndCurStage and StartStage, and after a failed start.
        /// </summary>
        protected int mCurrentStage;
        /// <summary>
        /// Seconds of growth left in the current stage. The coroutine lowers it each tick by the
        /// tick interval times the grow speed.
        /// </summary>
        protected float mCurStageLifeTimeLeft;
        protected bool mCurStageTicking;
        protected InteractEvent[] mInteractEvents = new InteractEvent[8];
        private IEnumerator mGrowCoroutine;

        /// <summary>
        /// A nonzero value selects an elite mesh when a stage loads. StartStage may set it but
        /// never clears it, so it carries across stage changes.
        /// </summary>
        private ushort mEliteItemID;

        /// <summary>
        /// Seconds until the next harvest as of the game time in mNextHarvestTimeCacheTime. A value
        /// of 0 means no harvest is known.
        /// </summary>
        protected float mNextHarvestTimeCache;
        protected float mNextHarvestTimeCacheTime;

        public ushort DataID { get { return mDataID; } }

        public string Name { get { return mName;  } }

        /// <summary>
        /// Prefers a per-stage key and falls back to the per-entity key. For example, data ID 12 in
        /// stage 2 tries WINT_NAME_12_2 and then WINT_NAME_12.
        /// </summary>
        public string GetLocalizedName()
        {
            LocManager loc = TSingleton<LocManager>.instance;
            string key = string.Format("WINT_NAME_{0}_{1}", mDataID, CurrentStage.Index);
            if (loc.HasLocKey(key))
            {
                return loc.DoLoc(key);
            }
            else
            {
                string keyWithoutStageIndex = string.Format("WINT_NAME_{0}", mDataID);
                return loc.DoLoc(keyWithoutStageIndex);
            }
        }

        /// <summary>
        /// Null when the manager has no entry for mDataID.
        /// </summary>
        public InteractEntityData GetData()
        {
            InteractEntityData data = InteractEntityManager.Instance().GetData(mDataID);
            return data;
        }

        public EInteractEntityType GetInteractEntityType()
        {
            InteractEntityData data = this.GetData();
            if (data != null)
            {
                return data.type;
            }
            return EInteractEntityType.ENone;
        }

        public InteractStage CurrentStage { get { return mStages[mCurrentStage]; } }

        public ushort EliteItemID
        {
            get
            {
                return mEliteItemID;
            }

            set
            {
                mEliteItemID = value;
            }
        }

        /// <summary>
        /// Several listeners per event type are chained with Delegate.Combine and run in the order
        /// they were added.
        /// </summary>
        public void AddEventListener(EInteractEventType eventType, InteractEvent action)
        {
            if (mInteractEvents[(int)eventType] == null)
            {
                mInteractEvents[(int)eventType] = action;
            }
            else
            {
                mInteractEvents[(int)eventType] = (InteractEvent)Delegate.Combine(mInteractEvents[(int)eventType], action);
            }
        }

        /// <summary>
        /// Removes one registration of the same delegate. The slot becomes null once the last
        /// listener is removed.
        /// </summary>
        public void RemoveEventListener(EInteractEventType eventType, InteractEvent action)
        {
            if (mInteractEvents[(int)eventType] == null)
                return;
            mInteractEvents[(int)eventType] = (InteractEvent)Delegate.Remove(mInteractEvents[(int)eventType], action);
        }

        /// <summary>
        /// Listeners receive this entity plus the data arguments. Nothing happens when no listener
        /// is registered.
        /// </summary>
        protected void InvokeEvent(EInteractEventType eventType, params object[] data)
        {
            if (mInteractEvents[(int)eventType] == null)
                return;

            mInteractEvents[(int)eventType](this, data);
        }
        //---------------------------------------------------

        public int HarvestItemID
        {
            get { return CurrentStage.HarvestItemID; }
        }

        public bool NeedCollectManually
        {
            get { return CurrentStage.CollectManually; }
        }

        public int Damage
        {
            get { return CurrentStage.Damage; }
        }

        public int Defense
        {
            get { return CurrentStage.Defense; }
        }

        public bool IsBlocker
        {
            get { return CurrentStage.IsBlocker; }
        }

        public float Speed
        {
            get { return CurrentStage.Speed; }
        }

        public float RaiseDifficulty { get { return CurrentStage.RaiseDifficulty; } }

        /// <summary>
        /// None is never interactable, whatever the stage allows.
        /// </summary>
        public bool CanBeInteracted(EInteractType interaction)
        {
            if (interaction == EInteractType.None)
            {
                return false;
            }

            return CurrentStage.CanBeInteracted(interaction);
        }

        /// <summary>
        /// A stage's index is its position in mStages. Stages must therefore be added in StageData
        /// order so that StartStage pairs each one with the right entry in data.stages.
        /// </summary>
        public void AddNewStage(InteractStage stage)
        {
            this.mStages.Add(stage);
            stage.Init(this.mStages.Count - 1, this);
        }

        /// <summary>
        /// An out-of-range index returns false and leaves the current stage running. Otherwise the
        /// current stage is unloaded first, so if StartStage fails the entity has no current stage
        /// and EOnChangeStage is not raised.
        /// </summary>
        public bool GotoStage(int targetIndex, bool triggerSpawn)
        {
            if (targetIndex < 0 || targetIndex >= this.mStages.Count)
            {
                return false;
            }

            if (this.mCurrentStage >= 0)
            {
                this.EndCurStage();
            }

            if (!this.StartStage(targetIndex, triggerSpawn))
            {
                return false;
            }

            InvokeEvent(EInteractEventType.EOnChangeStage);

            return true;
        }

        /// <summary>
        /// Unloads the stage and marks none as current. GotoStage calls this only when
        /// mCurrentStage is 0 or more.
        /// </summary>
        protected bool EndCurStage()
        {
            InteractStage stage = this.mStages[this.mCurrentStage];
            if (stage == null)
            {
                return false;
            }

            stage.Unload();
            this.mCurrentStage = -1;

            return true;
        }

        /// <summary>
        /// Pairs mStages[stageIndex] with data.stages[stageIndex], so both lists must line up, and
        /// GetData must return an entry here.
        /// </summary>
        protected bool StartStage(int stageIndex, bool triggerSpawn)
        {
            InteractEntityData data = this.GetData();
            InteractStage stage = this.mStages[stageIndex];
            StageData stageData = data.stages[stageIndex];

            //sample in 2 ways, if we don't have a elite, then we random one
            if (!GameFacade.IsOnlineGame() && stageData.HarvestID > 0)
            {
                // Runs only offline and only for stages with a harvest item. With a ratio of 0.25,
                // about one load in four draws a random elite; a draw equal to the plain harvest
                // ID keeps the previous mEliteItemID.
                float chance = GameFacade.GetGameConfig().DefaultPlantEliteRatio;
                if (UnityEngine.Random.Range(0.0f, 1.0f) <= chance)
                {
                    ushort eliteID = TsiU.TSingleton<EliteItemManager>.instance.GetRandomElite((ushort)stageData.HarvestID, EEliteType.EItem);
                    if (eliteID != stageData.HarvestID)
                    {
                        mEliteItemID = eliteID;
                    }
                }
            }
            //end
            
            SolneZa.ResourceID meshResId = SolneZa.ResourceID.INVALID;
            // Only a nonzero elite ID selects a mesh resource; when it is 0, ResourceID.INVALID is
            // passed to Load.
            if (this.mEliteItemID > 0)
            {
                meshResId = TsiU.TSingleton<EliteItemManager>.instance.GetEliteMesh(this.mEliteItemID, EEliteType.EItem);
            }

            // A failed load returns before mCurrentStage is set, so it stays at whatever
            // EndCurStage left.
            if (!stage.Load(stageData, meshResId, true))
            {
                return false;
            }
            this.mCurrentStage = stageIndex;

            // Setting the life time also refreshes the harvest-time cache, and the grow coroutine
            // is then restarted. A stage with LengthSeconds of 0 or less gets no coroutine.
            this.SetCurrentStageLifeTime(stageData.LengthSeconds);
            this.StopGrowStageCoroutine();
            this.SetupGrowStageCoroutine();

            // Points any FadeOccluder inside the loaded stage back at this entity.
            FadeOccluder fader = stage.GetComponentInChildren<FadeOccluder>();
            if(fader != null)
            {
                fader.Parent = this;
            }

            // Calls the stage's OnSpawn interaction directly, skipping the CanBeInteracted check
            // and the OnDefault fallback that OnInteract applies.
            if (triggerSpawn)
            {
                stage.OnInteract(EInteractType.OnSpawn, null, null);
            }

            return true;
        }

        /// <summary>
        /// Does not stop a coroutine that is already running. StartStage and
        /// RestartTickAfterTreeGrowTreasure call StopGrowStageCoroutine first so that only one
        /// counts down.
        /// </summary>
        public void SetupGrowStageCoroutine()
        {
            if (this.mCurStageLifeTimeLeft > 0)
            {
                this.mGrowCoroutine = this.StageGrowCoroutine();
                StartCoroutine(this.mGrowCoroutine);
            }
        }

        public void StopGrowStageCoroutine()
        {
            if (this.mGrowCoroutine != null)
            {
                StopCoroutine(this.mGrowCoroutine);
                mGrowCoroutine = null;
            }
        }

        /// <summary>
        /// Each tick waits PlantTickInterval seconds, then subtracts the interval times the
        /// holder's grow speed. With a 1 s interval and speed 2, a 10 s stage ends after 5 ticks. A
        /// speed of 0 or less pauses growth without ending the loop. EntityHolder must be set
        /// before this runs.
        /// </summary>
        private IEnumerator StageGrowCoroutine()
        {
            while(this.mCurStageLifeTimeLeft > 0)
            {
                float deltaTime = GameFacade.GetGameConfig().PlantTickInterval;
                yield return new WaitForSeconds(deltaTime);

                float growSpeed = EntityHolder.GetGrowSpeed();
                if (growSpeed > 0)
                {
                    this.mCurStageLifeTimeLeft -= deltaTime * growSpeed;
                }
            }

            // Cleared before OnGrow so that the restart below can store a new coroutine.
            this.mGrowCoroutine = null;

            // Online, running out of time raises nothing here. Offline, OnGrow goes through
            // OnInteract, so a stage without it falls back to OnDefault. A Field whose stage can
            // hang another pickup then restarts the full stage length.
            if (!GameFacade.IsOnlineGame())
            {
                this.OnInteract(EInteractType.OnGrow);

                Field growField = EntityHolder as Field;
                if(growField != null && CurrentStage.CanHangAnotherPickup())
                {
                    this.mCurStageLifeTimeLeft = CurrentStage.mStageDefData.LengthSeconds;
                    this.SetupGrowStageCoroutine();
                }
            }
        }

        /// <summary>
        /// Builds one inactive child GameObject with an InteractStage for each StageData, in order,
        /// so stage indices match data.stages. mCurrentStage is set to -1 so the first GotoStage
        /// has nothing to end. EOnSpawn fires before any stage loads, and a negative initStage
        /// means the stage named by data.startStage.
        /// </summary>
        public void Spawn(InteractEntityData data, Vector3 pos, Transform parent, int initStage, bool triggerSpawn, ushort eliteItemID = 0)
        {
            this.mDataID = data.id;
            this.mName = data.name;
            this.mCurrentStage = -1;

            this.Position = pos;
            this.CachedTransform.parent = parent;
            this.mEliteItemID = eliteItemID;

            for (int i = 0; i < data.stages.Count; i++)
            {
                StageData sdata = data.stages[i];
                GameObject go = new GameObject(sdata.name);
                go.transform.parent = this.CachedTransform;
                go.transform.localPosition = Vector3.zero;
                InteractStage stage = go.AddComponent<InteractStage>();
                this.AddNewStage(stage);
                go.SetActive(false);
            }

            InvokeEvent(EInteractEventType.EOnSpawn);

            if (initStage < 0)
            {
                int startStage = data.GetStageIndex(data.startStage);
                this.GotoStage(startStage, triggerSpawn);
            }
            else
            {
                this.GotoStage(initStage, triggerSpawn);
            }
        }

        /// <summary>
        /// An interaction the current stage doesn't accept is retried as OnDefault, and false is
        /// returned only if that fails too. Listeners receive the interaction that actually ran,
        /// boxed as an int.
        /// </summary>
        public bool OnInteract(EInteractType interaction, COW.Player p = null, ItemBase item = null)
        {
            if (this.mCurrentStage < 0)
            {
                return false;
            }

            if (this.mStages[this.mCurrentStage] == null)
            {
                return false;
            }

            if (!this.CanBeInteracted(interaction))
            {
                interaction = EInteractType.OnDefault;
                if (!this.CanBeInteracted(interaction))
                {
                    return false;
                }
            }

            this.mStages[this.mCurrentStage].OnInteract(interaction, p, item);
            InvokeEvent(EInteractEventType.EOnInteracted, (int)interaction);

            return true;
        }

        public void CollisionEnter(Collision collision)
        {
            InvokeEvent(EInteractEventType.EOnCollisionEnter, collision);
        }

        public void CollisionExit(Collision collision)
        {
            InvokeEvent(EInteractEventType.EOnCollisionExit, collision);
        }

        public void TriggerEnter(Collider other)
        {
            InvokeEvent(EInteractEventType.EOnTriggerEnter, other);
        }

        public void TriggerExit(Collider other)
        {
            InvokeEvent(EInteractEventType.EOnTriggerExit, other);
        }

        /// <summary>
        /// EOnDead fires and the local player is told before the object is deactivated and
        /// destroyed. Unity destroys it at the end of the frame, along with its stage children.
        /// </summary>
        public void Die()
        {
            InvokeEvent(EInteractEventType.EOnDead);

            COW.GameFacade.CurrentLocalPlayer().OnInteractEntityDie(this);
            this.gameObject.SetActive(false);
            UnityEngine.GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Stops the grow coroutine and drops the stage references.
        /// </summary>
        protected override void OnOnDestroy()
        {
            this.StopGrowStageCoroutine();
            this.mStages.Clear();
        }

        public Animator GetAnimator()
        {
            return this.CurrentStage.GetAnimator();
        }

        /// <summary>
        /// False when the current stage has no renderer.
        /// </summary>
        public bool IsRendererVisible()
        {
            return this.CurrentStage.MyRenderer != null && this.CurrentStage.MyRenderer.isVisible;
        }

        public void EnableOutline(bool enable)
        {
            this.CurrentStage.EnableOutline(enable);
        }

        /// <summary>
        /// Resolves a holder from a save-system unique ID. Field, furniture, mineral and building
        /// IDs come from MatchGridManager box elements, and animal IDs from BarnManager. Pickups,
        /// other kinds and IDs with no live object give null.
        /// </summary>
        public static IInteractEntityHolder GetInteractEntityHolder(ushort uniqueID)
        {
            EGlobalUniqueIDType type = SaveLoadManager.GetGlobalUniqueIDType(uniqueID);
            switch (type)
            {
                case EGlobalUniqueIDType.UniqueIDType_Field:
                case EGlobalUniqueIDType.UniqueIDType_Furniture:
                case EGlobalUniqueIDType.UniqueIDType_Mineral:
                case EGlobalUniqueIDType.UniqueIDType_Building:
                    {
                        COW.BoxElement boxElement = TsiU.TSingleton<COW.MatchGridManager>.instance.GetBoxElement(uniqueID);
                        if (boxElement != null)
                        {
                            return boxElement;
                        }
                        break;
                    }

                case EGlobalUniqueIDType.UniqueIDType_Pickup:
                    {
                        return null;
                    }

                case EGlobalUniqueIDType.UniqueIDType_Animal:
                    {
                        Animal animal = BarnManager.instance.GetAnimal(uniqueID);
                        if (animal != null)
                        {
                            return animal;
                        }
                        break;
                    }

                default:
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Every change to the remaining time also recaches the harvest estimate.
        /// </summary>
        public void SetCurrentStageLifeTime(float time)
        {
            this.mCurStageLifeTimeLeft = time;

            this.CacheNextHarvestTime();
        }

        /// <summary>
        /// Called only for a Field holder through CacheNextHarvestTime, so growField is non-null
        /// here. Adds the current stage's remaining time to the lengths of the stages along its
        /// grow chain, up to the first stage with a harvest ID. Stages not yet loaded are loaded
        /// without a mesh just to read their data, and only those add their LengthSeconds. With no
        /// harvest stage ahead, the cache is 0.
        /// </summary>
        protected void CacheNextHarvestTime_Plant()
        {
            if (this.mCurStageLifeTimeLeft <= 0)
            {
                this.mNextHarvestTimeCache = 0;
                return;
            }

            // Looks for an OnGrow buff first, then an OnSpawnPickup buff. Either one supplies its
            // remaining seconds and the field's grow speed to the boost step below.
            Field growField = this.EntityHolder as Field;
            InteractBuff buff = growField.TryGetBuff((ushort)EInteractType.OnGrow);
            if(buff == null)
            {
                buff = growField.TryGetBuff((ushort)EInteractType.OnSpawnPickup);
            }

            float boostSecondsLeft = 0;
            float boostGrowSpeed = 1.0f;
            if(buff != null)
            {
                boostSecondsLeft = (float)buff.LifeTimeLeftS;
                boostGrowSpeed = growField.GetGrowSpeed();
            }

            // Example: with 30 s left here and a 60 s next stage that has a harvest ID, the total
            // is 90 s. If the current stage has a harvest ID itself, it stays 30 s.
            float totalLifeTimeLeft = this.mCurStageLifeTimeLeft;
            InteractStage stage = this.CurrentStage;
            bool gotCache = false;
            InteractEntityData data = this.GetData();
            // The loop stops at a stage that will not load. A grow target that leads back to the
            // current stage ends the walk with no harvest stage found.
            while (stage != null && stage.IsLoaded())
            {
                if (stage.mStageDefData.HarvestID > 0)
                {
                    gotCache = true;
                    if (this.mCurrentStage != stage.Index)
                    {
                        stage.Unload();
                        stage = null;
                    }
                    break;
                }
                int targetIndex = stage.GetGrowTargetStageIndex();
                if (targetIndex == -1)
                {
                    break;
                }

                if (this.mCurrentStage != stage.Index)
                {
                    stage.Unload();
                    stage = null;
                }
                // Non-current stages are unloaded before moving on, so the walk leaves only the
                // current stage loaded.
                stage = mStages[targetIndex];
                if (targetIndex == this.mCurrentStage)
                {
                    break;
                }

                if (stage != null && !stage.IsLoaded())
                {
                    StageData sdata = data.stages[targetIndex];
                    stage.Load(sdata, SolneZa.ResourceID.INVALID, false);

                    totalLifeTimeLeft += stage.mStageDefData.LengthSeconds;
                }
            }

            if (gotCache)
            {
                if (boostSecondsLeft > 0)
                {
                    // With a boost of boostSecondsLeft s at speed boostGrowSpeed: if the boost covers
                    // the whole remaining time, it all runs at that speed. For example, 100 s at ×2
                    // with 60 s of boost gives 50 s. Otherwise the boost covers
                    // boostSecondsLeft·boostGrowSpeed of growth in boostSecondsLeft s, e.g. 200 s with
                    // 60 s at ×2 gives 60+200−120 = 140.
                    if (boostGrowSpeed > 0 && boostSecondsLeft * boostGrowSpeed >= totalLifeTimeLeft)
                    {
                        totalLifeTimeLeft /= boostGrowSpeed;
                    }
                    else
                    {
                        totalLifeTimeLeft = boostSecondsLeft + totalLifeTimeLeft - boostSecondsLeft * boostGrowSpeed;
                    }
                }

                this.mNextHarvestTimeCache = totalLifeTimeLeft;
            }
            else
            {
                this.mNextHarvestTimeCache = 0;
            }
        }

        /// <summary>
        /// Walks the grow chain the same way as the plant version, with three differences. The
        /// target is a stage that can grow treasure, no buff is applied, and reaching a stage with
        /// no grow target also counts, giving the time until the chain ends.
        /// </summary>
        protected void CacheNextHarvestTime_Tree()
        {
            if(this.mCurStageLifeTimeLeft <= 0)
            {
                this.mNextHarvestTimeCache = 0;
                return;
            }

            float totalLifeTimeLeft = this.mCurStageLifeTimeLeft;
            InteractStage stage = this.CurrentStage;
            bool gotCache = false;
            InteractEntityData data = this.GetData();
            while (stage != null && stage.IsLoaded())
            {
                if(stage.CanGrowTreasure())
                {
                    gotCache = true;
                    if (this.mCurrentStage != stage.Index)
                    {
                        stage.Unload();
                        stage = null;
                    }
                    break;
                }

                int targetIndex = stage.GetGrowTargetStageIndex();
                if(targetIndex == -1)
                {
                    gotCache = true;
                    break;
                }

                if (this.mCurrentStage != stage.Index)
                {
                    stage.Unload();
                    stage = null;
                }
                stage = mStages[targetIndex];

                if (stage != null && !stage.IsLoaded())
                {
                    StageData sdata = data.stages[targetIndex];
                    stage.Load(sdata, SolneZa.ResourceID.INVALID, false);

                    totalLifeTimeLeft += stage.mStageDefData.LengthSeconds;
                }
            }

            if (gotCache)
            {
                this.mNextHarvestTimeCache = totalLifeTimeLeft;
            }
            else
            {
                this.mNextHarvestTimeCache = 0;
            }
        }

        /// <summary>
        /// Stamps the game time first so that GetNextHarvestTime can age the cached value. The
        /// cache is computed only for Field holders, with plant or tree rules chosen by
        /// IsTreeField.
        /// </summary>
        public void CacheNextHarvestTime()
        {
            this.mNextHarvestTimeCacheTime = GameFacade.CurrentGameTimer().GameTime;
            Field growField = this.EntityHolder as Field;
            if (growField != null)
            {
                if (!growField.IsTreeField())
                {
                    this.CacheNextHarvestTime_Plant();
                }
                else
                {
                    this.CacheNextHarvestTime_Tree();
                }
            }
        }

        /// <summary>
        /// Ages the cache by the elapsed game time and clamps at 0. A value of 120 s cached at time
        /// 1000 gives 90 s at 1030 and 0 from 1120 onward.
        /// </summary>
        public float GetNextHarvestTime()
        {
            float timeDelta = (float)(GameFacade.CurrentGameTimer().GameTime - this.mNextHarvestTimeCacheTime);
            float nextHarvestTime = Mathf.Max(this.mNextHarvestTimeCache - timeDelta, 0);
            return nextHarvestTime;
        }

        /// <summary>
        /// Compares indices, with the start stage's index looked up from its name.
        /// </summary>
        public bool IsInStartStage()
        {
            InteractEntityData entityData = this.GetData();
            if(entityData.GetStageIndex(entityData.startStage) == this.mCurrentStage)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies only to trees. When the current stage can hang another pickup, its life time
        /// restarts at the full stage length and the coroutine restarts; the harvest cache is
        /// refreshed in either case.
        /// </summary>
        public void RestartTickAfterTreeGrowTreasure()
        {
            var entityType = GetInteractEntityType();
            if(entityType == EInteractEntityType.ETree)
            {
                var hasAnotherTreasure = CurrentStage.CanHangAnotherPickup();
                if (hasAnotherTreasure)
                {
                    StopGrowStageCoroutine();
                    SetCurrentStageLifeTime(CurrentStage.mStageDefData.LengthSeconds);
                    SetupGrowStageCoroutine();
                }
                CacheNextHarvestTime();
            }
        }

    }
}
