/*
 * Runs a wild fish through a fishing sequence as a state machine: idle wandering, moving to the
 * bait, fake bites, a real bite, a window to pull, a struggle, and two ways of running away.
 * WildFishAI registers one state object per EWildFishState value and sizes the base machine from
 * the last enum value. On enter and on update, each state calls into the owning WildFish, and
 * several states hand off to WildFish methods such as OnFakeBiteDone instead of changing state
 * themselves. When the fisherman is local, GotoState sends the new state to the server before
 * switching. Timed states measure from EnterTimeSeconds, which the shared base OnEnter sets.
 */
using UnityEngine;



namespace Winter
{
    /// <summary>
    /// The values double as integer state IDs and are sent as a byte, so they must stay below 256,
    /// and RunAwayAndDisappear must stay last because the machine's capacity is derived from it.
    /// </summary>
    enum EWildFishState
    {
        Idle,
        MoveToBait,
        FakeBiteBait,
        FakeBiteDelay,
        RealBiteBait,
        ReadyToPull,
        Struggling,
        RunAway,
        RunAwayAndDisappear,
    }

    class WildFishAI : StateMachine
    {
        public WildFish OwnerWildFish = null;

        /// <summary>
        /// Capacity is RunAwayAndDisappear + 1 = 9 slots, one for each value from Idle (0) to
        /// RunAwayAndDisappear (8).
        /// </summary>
        public WildFishAI(WildFish owner) : base((int)(EWildFishState.RunAwayAndDisappear + 1))
        {
            // This must be set before the states are built, because the struggle state's
            // constructor reads the fish type through AI.OwnerWildFish.
            OwnerWildFish = owner;

            AddState(new WildFishStateIdle(this, EWildFishState.Idle));
            AddState(new WildFishStateMoveToBait(this, EWildFishState.MoveToBait));
            AddState(new WildFishStateFakeBite(this, EWildFishState.FakeBiteBait));
            AddState(new WildFishStateFakeBiteDelay(this, EWildFishState.FakeBiteDelay));
            AddState(new WildFishStateRealBite(this, EWildFishState.RealBiteBait));
            AddState(new WildFishStateReadyToPull(this, EWildFishState.ReadyToPull));
            AddState(new WildFishStateStruggle(this, EWildFishState.Struggling));
            AddState(new WildFishStateRunAway(this, EWildFishState.RunAway));
            AddState(new WildFishStateRunAwayAndDisappear(this, EWildFishState.RunAwayAndDisappear));
        }

        override public void Update(float fDt)
        {
            base.Update(fDt);
        }

        public void GotoState(EWildFishState state)
        {
            // Only the local fisherman's copy sends the change, and the message goes out before
            // the base switch runs. Non-local fish change state here without sending anything.
            if(IsLocal())
            {
                SolneZa.BSLog.GeneralLog("WildFish {0} goto state sent to server: {1}", OwnerWildFish.GlobalUniqueID, state);
                this.NotifyStateChange(state);
            }

            base.GotoState((int)state);
        }

        public bool IsInState(EWildFishState state)
        {
            return (this.CurrentStateID == (int)state);
        }

        public bool IsLocal()
        {
            return OwnerWildFish.IsFishermanLocal;
        }

        void NotifyStateChange(EWildFishState state)
        {
            // The message carries the fish's global ID and the state narrowed to a byte, over the
            // reliable sequenced channel.
            message.PWildFish_State_Change stateChange = new message.PWildFish_State_Change();
            stateChange.FishID = OwnerWildFish.GlobalUniqueID;
            stateChange.StateID = (byte)state;
            COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_WILDFISH_STATE, stateChange, (byte)message.ChannelType.ReliableSequenced);
        }
    }

    class WildFishState : StateBase
    {
        /// <summary>
        /// Set from Time.time on each entry, and compared against Time.time by the timed states to
        /// get the seconds spent in the state.
        /// </summary>
        protected float EnterTimeSeconds = 0;

        public WildFishState(StateMachine _Owner, int id) : base(_Owner, id)
        {
            mLogState = true;
        }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            this.EnterTimeSeconds = UnityEngine.Time.time;
        }

        override public void OnExit(int NextID)
        {
            base.OnExit(NextID);
        }

        override public void OnUpdate(float fDt)
        {

        }

        override protected string GetIDStr()
        {
            return "" + OwnerWildFish.GlobalUniqueID;
        }

        protected WildFishAI AI
        {
            // Casts the generic owner, giving null if the owner is not a WildFishAI.
            get { return this.Owner as WildFishAI; }
        }

        protected WildFish OwnerWildFish
        {
            get { return AI.OwnerWildFish; }
        }

        /// <summary>
        /// Does nothing by default, and only the struggle state overrides it.
        /// </summary>
        virtual public void StruggleClick()
        {
        }
        
    }

    class WildFishStateIdle : WildFishState
    {
        /// <summary>
        /// Starts at zero, so the first idle update picks a place at once.
        /// </summary>
        float wanderTimeLeft;
        public WildFishStateIdle(StateMachine _Owner, EWildFishState id) 
            : base(_Owner, (int)id) 
        {
            this.wanderTimeLeft = 0;
        }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartIdle();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            wanderTimeLeft -= fDt;

            if(wanderTimeLeft <= 0)
            {
                OwnerWildFish.MoveToIdlePlace();
                // The int overload of Random.Range excludes the maximum, so the next wander comes
                // after 4 to 9 whole seconds.
                wanderTimeLeft = UnityEngine.Random.Range(4, 10);
            }
        }
    }

    class WildFishStateMoveToBait : WildFishState
    {
        public WildFishStateMoveToBait(StateMachine _Owner, EWildFishState id) 
            : base(_Owner, (int)id) 
        {
        }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartMoveToBait();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
        }
    }

    class WildFishStateFakeBite : WildFishState
    {
        const float FakeBiteSeconds = 0.5f;
        public WildFishStateFakeBite(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) 
        {
        }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartFakeBite();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            //back home first
            if (OwnerWildFish.CheckGoingHome())
                return;

            // Once 0.5 s have passed, this calls OnFakeBiteDone on every update until something
            // changes the state.
            if (UnityEngine.Time.time - this.EnterTimeSeconds > FakeBiteSeconds)
            {
                OwnerWildFish.OnFakeBiteDone();
            }
        }
    }

    class WildFishStateFakeBiteDelay : WildFishState
    {
        float mStateLenSeconds;
        public WildFishStateFakeBiteDelay(StateMachine _Owner, EWildFishState id) 
            : base(_Owner, (int)id) 
        {
        }

        override public void OnEnter(int PrevStateID)
        {
            // The float overload can return both ends, so the pause lasts 0.3 to 0.8 s, chosen
            // fresh on each entry.
            mStateLenSeconds = UnityEngine.Random.Range(0.3f, 0.8f);
            base.OnEnter(PrevStateID);
            OwnerWildFish.SetAnimatorTrigger("idle");
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            //back home first
            if (OwnerWildFish.CheckGoingHome())
                return;
            //only local wild fish go to next state actively.
            if (OwnerWildFish.IsFishermanLocal)
            {
                // Only the local side counts down. A remote copy stays in this state until another
                // caller changes it.
                mStateLenSeconds -= fDt;
                if (mStateLenSeconds < 0)
                {
                    // Called on every update after the timer expires until the state changes.
                    OwnerWildFish.StartBiteBaitState();
                }
            }
        }
    }

    class WildFishStateRealBite : WildFishState
    {
        const float RealBiteSeconds = 0.4f;
        public WildFishStateRealBite(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) { }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartRealBite();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            if (OwnerWildFish.CheckGoingHome())
                return;

            // After 0.4 s this switches directly, and through AI.GotoState the change also reaches
            // the server when the fish is local.
            if (UnityEngine.Time.time - this.EnterTimeSeconds > RealBiteSeconds)
            {
                this.AI.GotoState(EWildFishState.ReadyToPull);
            }
        }
    }

    class WildFishStateReadyToPull : WildFishState
    {
        const float ReadyToPoolSeconds = 5.0f;
        public WildFishStateReadyToPull(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) { }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartReadyToPull();
        }

        override public void OnExit(int NextStateID)
        {
            // StopReadyToPull runs before the base exit, whatever the next state is.
            this.OwnerWildFish.StopReadyToPull();
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            if (OwnerWildFish.CheckGoingHome())
                return;

            // The fisherman has 5 s to pull. After that, OnFishermanMissRealBite is called on
            // every update until the state changes.
            if (UnityEngine.Time.time - this.EnterTimeSeconds > ReadyToPoolSeconds)
            {
                //missed the chance to pull this fish
                OwnerWildFish.OnFishermanMissRealBite();
            }
        }
    }

    class WildFishStateStruggle : WildFishState
    {
        float HoldStrength;                 //0 ~ 1
        float HoldStrengthLastSeconds;      //the time the fish can keep its HoldStrength
        float StruggleSeconds;              //the time in this state
        float HoldStrengthIncreasePerClick; //the HoldStrength increase per struggle click

        public WildFishStateStruggle(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) 
        {
            // The fish type, cast to int, indexes three parallel config arrays. They are read once
            // at construction, so the config must already be loaded when the AI is created.
            int idx = (int)OwnerWildFish.mFishType;
            this.StruggleSeconds = COW.GameFacade.GetGameConfig().FarmFishStruggleLengthSeconds[idx];
            this.HoldStrengthLastSeconds = COW.GameFacade.GetGameConfig().FarmFishHoldStrengthLastSeconds[idx];
            this.HoldStrengthIncreasePerClick = COW.GameFacade.GetGameConfig().FarmFishHoldStrengthIncrPerClick[idx];
        }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            // Every struggle starts at full hold.
            this.HoldStrength = 1.0f;
            OwnerWildFish.StartStruggling();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            if (OwnerWildFish.CheckGoingHome())
                return;

            if (AI.IsLocal())
            {
                // The hold drains linearly. With HoldStrengthLastSeconds = 2 and no clicks, it
                // falls from 1 to 0 in 2 s.
                this.HoldStrength -= fDt / this.HoldStrengthLastSeconds;
                if (HoldStrength < 0f) //lost the hold
                {
                    AI.GotoState(EWildFishState.RunAwayAndDisappear);
                }

                //Suceess 
                if (UnityEngine.Time.time - this.EnterTimeSeconds > this.StruggleSeconds)
                {
                    // Success depends only on the time spent in the state. For example, with
                    // StruggleSeconds = 6 the fish is caught after 6 s if the hold lasted.
                    OwnerWildFish.OnCaughtByFisherman();
                }
            }
        }

        override public void StruggleClick()
        {
            // Clicks refill the hold and it is capped at 1. For example, 0.9 + 0.2 gives 1.1,
            // which is clamped to 1.0. This runs on any copy, but only the local copy drains the
            // hold.
            this.HoldStrength += HoldStrengthIncreasePerClick;
            this.HoldStrength = UnityEngine.Mathf.Min(1.0f, this.HoldStrength);

            SolneZa.BSLog.GeneralLog("HoldStrength ++++ : {0} ", this.HoldStrength);
        }

        public float GetHoldStrength()
        {
            return this.HoldStrength;
        }
    }

    //naturally, the fish run away
    class WildFishStateRunAway : WildFishState
    {
        public WildFishStateRunAway(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) { }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            // Entry only starts the run, and updates do nothing, so leaving this state is up to
            // other callers.
            OwnerWildFish.StartRunningAway();
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {

        }
    }

    //the fish run away by force
    class WildFishStateRunAwayAndDisappear : WildFishState
    {
        float mDisappearDelay;
        public WildFishStateRunAwayAndDisappear(StateMachine _Owner, EWildFishState id)
            : base(_Owner, (int)id) { }

        override public void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerWildFish.StartRunAwayAndDisappear();
            // The delay is set after StartRunAwayAndDisappear and gives 0.5 s of running before
            // removal.
            this.mDisappearDelay = 0.5f;
        }

        override public void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        override public void OnUpdate(float fDt)
        {
            // Counts down by frame time, then calls Remove on every update that follows until the
            // fish is gone.
            mDisappearDelay -= fDt;
            if (mDisappearDelay < 0)
            {
                OwnerWildFish.Remove();
            }
        }
    }
}
