/*
 * Controls a fish entity in a farm grid, driven by a WildFishAI state machine that OnUpdate ticks
 * every frame. The Start… and On… methods set animations, play pooled effects, steer the fish and
 * move the AI between states. Movement goes through a SteerForPoint component, and each arrival is
 * handled according to the purpose stored when the move began. SetFishermanInfo attaches a
 * fisherman and a count of fake bites to spend before a real bite. Only when that fisherman is
 * hosted locally does this side choose bites and respond to withdraw or struggle input. Removal
 * sends a network message in online games and recycles the object locally otherwise.
 */
using SolneZa;
using COW;
using TsiU;
using UnitySteer.Behaviors;
using System;
using UnityEngine;

namespace Winter
{
    class WildFish : Entity, ITipInfoProvider_Fishing, ITipInfoProvider_Common
    {
        /// <summary>
        /// Found among the children in Init; every SetAnimatorTrigger call uses it.
        /// </summary>
        Animator mAnimator;
        
        /// <summary>
        /// Sent in the remove message and compared against the fisherman's hooked fish.
        /// </summary>
        [NonSerialized]
        public ushort GlobalUniqueID;
        
        [NonSerialized]
        public message.EFishType mFishType;
        
        MatchGrid mMatchGrid;
        Vector3 mHomePosition;

        WildFishAI mAI;
        enum ESteerPurpuose
        {
            ToBait,
            ToHome,
            ToIdlePlace,
            RunAway
        }
        /// <summary>
        /// Written right after each MoveToPoint call and read in OnSteeringArrived to decide what
        /// an arrival means.
        /// </summary>
        ESteerPurpuose mCurrentSteerPurpose;

        /// <summary>
        /// Holds PlayerID.INVALID after ResetFishermen.
        /// </summary>
        PlayerID mFishermenPlayerID;
        /// <summary>
        /// Fake bites left before a real one. StartBiteBaitState decrements it and OnFakeBiteDone
        /// checks it.
        /// </summary>
        public int mFakeBiteTimes;

        /// <summary>
        /// Copied from the fisherman's IsLocalHosted in SetFishermanInfo and cleared by StartIdle.
        /// </summary>
        public bool IsFishermanLocal;

        public float OnHookDuration = 1f;
        public MatchGrid OwnerGrid
        {
            get { return mMatchGrid; }
        }
        
        public Player GetFishermanPlayer()
        {
            return GameFacade.CurrentMatch().GetPlayer(mFishermenPlayerID);
        }

        public void Init(ushort globalUniqueID, message.EFishType fishType, MatchGrid matchGrid, Vector3 pos)
        {
            mAnimator = this.gameObject.GetComponentInChildren<Animator>();

            this.GlobalUniqueID = globalUniqueID;
            this.mFishType = fishType;
            this.mMatchGrid = matchGrid;
            this.Position = pos;
            // The spawn point is kept as home. Idle spots and run-away targets are measured from it.
            this.mHomePosition = this.Position;

            this.mAI = new WildFishAI(this);
            // The fish enters the Idle state as soon as it is set up.
            this.mAI.GotoState(EWildFishState.Idle);
            this.NeedUpdate = true;
        }

        public void ResetFishermen()
        {
            this.mFishermenPlayerID = PlayerID.INVALID;
        }

        protected override void OnOnDestroy()
        {
            FishingManager.instance.RemoveWildFish(this);
        }
        
        public override void OnUpdate(float gameTime, float deltaTime)
        {
            // While the GameObject is inactive or the component is disabled, the AI does not
            // advance.
            if(!this.isActiveAndEnabled)
            {
                return;
            }
            mAI.Update(deltaTime);
        }

        public void SetAnimatorTrigger(string triggerName)
        {
            mAnimator.SetTrigger(triggerName);
        }

        UnitySteer.Behaviors.SteerForPoint _steering;
        /// <summary>
        /// The component is looked up on first access, and the arrival handler is subscribed once,
        /// at that moment.
        /// </summary>
        UnitySteer.Behaviors.SteerForPoint Steering
        {
            get
            {
                if (_steering == null)
                {
                    _steering = GetComponent<UnitySteer.Behaviors.SteerForPoint>();
                    _steering.OnArrival += OnSteeringArrived;
                }
                return _steering;
            }
        }

        public void MoveToBait()
        {
            Player fisherman = this.GetFishermanPlayer();
            
            MoveToPoint(fisherman.BaitPosition);
            this.mCurrentSteerPurpose = ESteerPurpuose.ToBait;
        }

        public void MoveToHome()
        {
            MoveToPoint(this.mHomePosition);
            this.mCurrentSteerPurpose = ESteerPurpuose.ToHome;
        }

        public float GetWildFishIdleRadius()
        {
            // The fish type's enum value is used as the index into the per-type radius array in
            // the game config.
            int fishTypeIndex = (int)this.mFishType;
            return GameFacade.GetGameConfig().FarmFishIdleRadius[fishTypeIndex];
        }

        public bool GetIdlePosition(ref Vector3 vPos)
        {
            float idleRadius = GetWildFishIdleRadius();

            //二维平面极坐标
            float minRadius = Mathf.Min(1.0f, idleRadius);
            // Up to five random candidates are tried. insideUnitCircle has length below 1, so with
            // an idle radius of 4 the scale is 1 to 4 and a candidate lies less than 4 from home.
            for (int i = 0; i < 5; i++)
            {
                Vector2 randomPoint = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(minRadius, idleRadius);
                // The offset is applied on x and z only, so the idle point keeps the home height.
                vPos = this.mHomePosition;
                vPos.x += randomPoint.x;
                vPos.z += randomPoint.y;

                //check idle with water
                COW.MatchGrid.Cell idleCell = MatchGridManager.instance.CurrentGrid.GetCellByPosition(vPos);
                // Water is checked on MatchGridManager's current grid; a candidate outside any
                // cell is rejected.
                if (idleCell != null && idleCell.groundType == EGroundType.EWater)
                {
                    return true;
                }
            }
            //没有找到合适的idle点
            return false;
        }

        public void MoveToIdlePlace()
        {
            Vector3 vPos = new Vector3();

            bool bGet = GetIdlePosition(ref vPos);
            // On failure, the steer target and purpose are left unchanged.
            if (bGet)
            {
                MoveToPoint(vPos);
                this.mCurrentSteerPurpose = ESteerPurpuose.ToIdlePlace;
            }
            else
            {
                BSLog.GeneralLog("WildFish Idle: failed to get an idle position with water");
            }
        }

        public void MoveToPoint(Vector3 vTargetPos)
        {
            if (Steering == null)
            {
                BSLog.GeneralError("WildFish MoveToPoint steer behavior not found");
                return;
            }

            // Enabling the behaviour starts steering toward the point; callers set the purpose
            // after this call.
            Steering.TargetPoint = vTargetPos;
            Steering.enabled = true;
        }

        private void OnSteeringArrived(UnitySteer.Behaviors.Steering steer)
        {
            // Arrivals for ToIdlePlace and RunAway fall through without any action here.
            switch(this.mCurrentSteerPurpose)
            {
                case ESteerPurpuose.ToBait:
                    StartBiteBaitState();
                    break;
                case ESteerPurpuose.ToHome:
                    this.mAI.GotoState(EWildFishState.Idle);
                    break;
            }
        }

        //离钩者自动全权控制鱼的动作
        public void StartBiteBaitState()
        {
            // Only the local fisherman's side picks the bite. With mFakeBiteTimes at 2, the fish
            // enters FakeBiteBait and 1 remains.
            if(this.IsFishermanLocal)
            {
                if (this.mFakeBiteTimes > 0)
                {
                    this.mAI.GotoState(EWildFishState.FakeBiteBait);
                    this.mFakeBiteTimes--;
                }
                else
                {
                    this.mAI.GotoState(EWildFishState.RealBiteBait);
                }
            }
        }

        public void OnFishermanMissRealBite()
        {
            UnityEngine.Debug.Log("missed");
            Player fisherman = GetFishermanPlayer();
            // The fisherman is told the fish fled before the fish switches to RunAway.
            fisherman.OnFishFled();

            this.mAI.GotoState(EWildFishState.RunAway);
        }

        public void Remove()
        {
            // Online, removal is only requested from the server by GlobalUniqueID; RemoveLocally
            // is not called on this path.
            if (GameFacade.IsOnlineGame())
            {
                message.PWildFish_ID protocol = new message.PWildFish_ID();
                protocol.FishID = this.GlobalUniqueID;
                GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_WILDFISH_REMOVE, protocol);
            }
            else
            {
                RemoveLocally();
            }
        }

        public void RemoveLocally()
        {
            ReusableObject ro = this.gameObject.GetComponent<ReusableObject>();
            // The object goes back to its pool through ReusableObject and is then dropped from
            // FishingManager.
            ro.Recycle();

            FishingManager.instance.RemoveWildFish(this);
        }

        public void SetFishermanInfo(PlayerID fishermanID, int fakeBiteTimes)
        {
            this.mFishermenPlayerID = fishermanID;
            this.mFakeBiteTimes = fakeBiteTimes;
            // A fisherman missing from the match sends the fish to Idle; otherwise it heads for
            // the bait.
            Player fisherman = GetFishermanPlayer();
            if(fisherman != null)
            {
                this.IsFishermanLocal = fisherman.IsLocalHosted;

                this.mAI.GotoState(EWildFishState.MoveToBait);
            }
            else
            {
                this.mAI.GotoState(EWildFishState.Idle);
            }
        }

        public void SimSetFishState(EWildFishState state)
        {
            // When the requested state is already current, switching to FakeBiteDelay first makes
            // the following GotoState a real change of state.
            if (this.mAI.CurrentStateID == (int)state)
            {
                //模拟状态切换
                this.mAI.GotoState(EWildFishState.FakeBiteDelay);
            }
            this.mAI.GotoState(state);
        }

        public void OnWithdrawPole(Player fisherman)
        {
            // Input from a player other than the attached fisherman, or from a fisherman hosted
            // remotely, is ignored.
            if (fisherman.PlayerID != this.mFishermenPlayerID)
            {
                return;
            }
            if (!this.IsFishermanLocal)
            {
                return;
            }
            EWildFishState curState = (EWildFishState)this.mAI.CurrentStateID;
            switch (curState)
            {
                // Withdrawing at ready-to-pull starts the struggle and moves the fish to the bait.
                // Withdrawing in any other state makes it flee and ends fishing without a catch.
                case EWildFishState.ReadyToPull:
                    {
                        //reach fisherman and start struggling
                        this.Position = fisherman.BaitPosition;
                        // Steering is switched off so the fish stays on the bait point it was just
                        // placed at.
                        Steering.enabled = false;

                        this.mAI.GotoState(EWildFishState.Struggling);
                        fisherman.SetFishingState(COW.Player.EFishingState.Struggling);
                    }
                    break;
                default:
                    {
                        this.mAI.GotoState(EWildFishState.RunAway);

                        fisherman.SetFishingState(COW.Player.EFishingState.None);
                        GameFacade.DispatchEvent(EventID.PLAYER_FISHING_END, false);
                    }
                    break;
            }
        }

        public void OnStruggleFishpoleClick(Player fisherman)
        {
            if (fisherman.PlayerID != this.mFishermenPlayerID)
            {
                return;
            }
            if (!this.IsFishermanLocal)
            {
                return;
            }
            // The click is forwarded to the current AI state object.
            WildFishState curState = this.mAI.GetState(this.mAI.CurrentStateID) as WildFishState;
            curState.StruggleClick();
        }

        public void OnCaughtByFisherman()
        {
            Player fisherman = GetFishermanPlayer();
            fisherman.DoCatchFish();
            // The fish is put back at home and steering is stopped before it goes Idle and is
            // removed.
            this.Position = mHomePosition;
            Steering.enabled = false;

            this.mAI.GotoState(EWildFishState.Idle);
            this.Remove();
        }
        
        public void StartMoveToBait()
        {
            SetAnimatorTrigger("idle");
            MoveToBait();
        }

        public void StartIdle()
        {
            SetAnimatorTrigger("idle");
            // Dropping local ownership stops bite decisions on this side until SetFishermanInfo
            // sets the flag again.
            this.IsFishermanLocal = false;
        }

        public void StartFakeBite()
        {
            SetAnimatorTrigger("fakebite");

            // The effect comes from the ResourceManager pool and is placed and played at the
            // fish's position.
            GameObject effObj = TSingleton<ResourceManager>.instance.PoolGetRes(ResourceIDDef.EFFECT_FISH_FAKE_BITE) as GameObject;
            effObj.transform.position = this.Position;
            CommonEffect common = effObj.GetComponent<CommonEffect>();
            common.Play();
        }

        public void OnFakeBiteDone()
        {
            // With fake bites left, the fish waits in FakeBiteDelay. With none left, a local
            // fisherman gets a real bite, and on a remote side the state is left as it is.
            if(this.mFakeBiteTimes > 0)
            {
                this.mAI.GotoState(EWildFishState.FakeBiteDelay);
            }
            else if(this.IsFishermanLocal)
            {
                this.mAI.GotoState(EWildFishState.RealBiteBait);
            }
        }

        public void StartReadyToPull()
        {
            SetAnimatorTrigger("idle");
            
            if (this.IsFishermanLocal)
            {
                // This fish is passed as the tip provider; StopReadyToPull destroys the tip with
                // the same object.
                GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.Fishing, this);
            }
        }

        public void StopReadyToPull()
        {
            if (this.IsFishermanLocal)
            {
                GameFacade.DispatchEvent(EventID.TIP_DESTROY, this);
            }
        }

        public void StartRealBite()
        {
            Player fisherman = GetFishermanPlayer();
            // The fisherman records which fish holds the hook; CheckGoingHome compares against it
            // through IsFishHooked.
            fisherman.HookFishGlobalID = this.GlobalUniqueID;

            SetAnimatorTrigger("realbite");

            GameObject effObj = TSingleton<ResourceManager>.instance.PoolGetRes(ResourceIDDef.EFFECT_FISH_REAL_BITE) as GameObject;
            effObj.transform.position = this.Position;
            CommonEffect common = effObj.GetComponent<CommonEffect>();
            common.Play();
        }

        public void StartStruggling()
        {
            Player fisherman = GetFishermanPlayer();
            fisherman.OnWildfishStruggling();

            SetAnimatorTrigger("struggle");

            if (this.IsFishermanLocal)
            {
                GameFacade.DispatchEvent(EventID.PLAYER_FISHING_STRUGGLING, this);
            }

            GameObject effObj = TSingleton<ResourceManager>.instance.PoolGetRes(ResourceIDDef.EFFECT_FISH_STRUGGLE) as GameObject;
            effObj.transform.position = this.Position;
            CommonEffect common = effObj.GetComponent<CommonEffect>();
            common.Play();
        }

        public void StartRunningAway()
        {
            // The ToHome purpose makes arrival at home return the fish to Idle.
            MoveToHome();
            SetAnimatorTrigger("idle");
            Player fisherman = GetFishermanPlayer();
            if (fisherman != null)
            {
                fisherman.OnWildfishRunAway(this.GlobalUniqueID);
            }
        }

        public void StartRunAwayAndDisappear()
        {
            this.MoveToPoint(this.mHomePosition);
            // The RunAway purpose means arrival at home triggers nothing in OnSteeringArrived.
            this.mCurrentSteerPurpose = ESteerPurpuose.RunAway;

            SetAnimatorTrigger("idle");
            Player fisherman = GetFishermanPlayer();
            if(fisherman != null)
            {
                fisherman.OnWildfishRunAway(this.GlobalUniqueID);
            }
        }

        public bool CheckGoingHome()
        {
            bool bGotoRunAway = false;
            Player fisherman = GetFishermanPlayer();
            // Returns true and sends this fish running only when the fisherman already has a
            // different fish hooked.
            if(fisherman.HasHookedFish())
            {
                if (!fisherman.IsFishHooked(this.GlobalUniqueID))
                {
                    SolneZa.BSLog.GeneralLog("WildFish: CheckGoingHome, {0} is going home", GlobalUniqueID);
                    this.mAI.GotoState(EWildFishState.RunAway);
                    bGotoRunAway = true;
                }
            }
            return bGotoRunAway;
        }

        public float GetHoldStrength()
        {
            // Reads the hold strength from the current AI state, which the as-cast expects to be a
            // WildFishStateStruggle.
            WildFishStateStruggle sS = this.mAI.GetState(this.mAI.CurrentStateID) as WildFishStateStruggle;
            return sS.GetHoldStrength();
        }

        public bool TipIsValid(ETipType tipType)
        {
            return true;
        }

        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            Player fisherman = GetFishermanPlayer();
            // The tip is placed at the screen projection of the fisherman's bait, not of the fish.
            return COW.GameFacade.GetLocalCamera().WorldToScreenPoint(fisherman.BaitPosition);
        }
    }
}
