/*
 * Implements the states of the animal AI. Each state reaches its Animal through the AnimalAI owner
 * and switches state by calling AI.GotoState from OnEnter or OnUpdate. The base class records
 * Time.time on entry so that states can time themselves. A wandering animal cycles through
 * WanderAround and Idle, returning to WanderAround after three idle seconds, while a monster that
 * finds the local player nearby detours through ChaseAttackTarget and Attack. Controlled,
 * NetworkMove and Output never leave on their own; Animal methods such as StartBehaviour and
 * EndOutput move the machine out of them.
 */
using COW;
using PathFind;
using UnityEngine;

namespace Winter
{
    class AnimalState : StateBase
    {
        protected float EnterTimeSeconds = 0;
        
        public AnimalState(StateMachine _Owner, int id) : base(_Owner, id)
        {
        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            // Game time in seconds at entry; Idle measures its three-second pause from this value.
            EnterTimeSeconds = Time.time;
        }

        public override void OnExit(int NextID)
        {
            base.OnExit(NextID);
        }

        public override void OnUpdate(float fDt)
        {

        }

        protected AnimalAI AI
        {
            get
            {
                // Null if the owning machine is not an AnimalAI.
                return Owner as AnimalAI;
            }
        }

        protected Animal OwnerAnimal
        {
            get
            {
                return AI.OwnerAnimal;
            }
        }

    }

    class AnimalStateNetworkMove : AnimalState
    {
        public AnimalStateNetworkMove(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
        }

		public override void OnExit(int NextStateID)
		{
			base.OnExit(NextStateID);
		}

        public override void OnUpdate(float fDt)
        {

        }
    }

    class AnimalStateControlled : AnimalState
    {
        public AnimalStateControlled(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            // Stops any path, so a paused animal stands still.
            OwnerAnimal.InterruptMoving();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {

        }
    }

    class AnimalStateIdle : AnimalState
    {
        public AnimalStateIdle(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerAnimal.InterruptMoving();
            if (GameFacade.IsOnlineGame())
            {
                // SyncPosition only sends when this client hosts the animal.
                OwnerAnimal.SyncPosition();
            }
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
            // Non-monsters always get a null target here, so they only ever leave Idle for
            // WanderAround.
            OwnerAnimal.UpdateAttackTarget();

            if (OwnerAnimal.AttackableTarget != null)
            {
                AI.GotoState(EAnimalState.ChaseAttackTarget);
            }

            // After 3 s of game time in Idle, the animal starts a new wander.
            if (Time.time - EnterTimeSeconds > 3.0f)
            {
                AI.GotoState(EAnimalState.WanderAround);
            }

        }
    }

    class AnimalStateWanderAround : AnimalState
    {
        public AnimalStateWanderAround(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            // Picks one random destination per entry; the next one is chosen only after passing
            // through Idle again.
            OwnerAnimal.WanderAround();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
            OwnerAnimal.UpdateAttackTarget();

            if (OwnerAnimal.AttackableTarget != null)
            {
                if (OwnerAnimal.IsAttackableTargetInRange())
                {
                    AI.GotoState(EAnimalState.Attack);
                }
                else
                {
                    AI.GotoState(EAnimalState.ChaseAttackTarget);
                }
            }
            else if (!OwnerAnimal.IsMoving())
            {
                // Nothing moving and nothing queued means the destination was reached or
                // abandoned.
                AI.GotoState(EAnimalState.Idle);
            }
        }
    }

    class AnimalStateChaseAttackTarget : AnimalState
    {
        public AnimalStateChaseAttackTarget(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerAnimal.ChaseAttackTarget();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
            OwnerAnimal.UpdateAttackTarget();

            if (OwnerAnimal.AttackableTarget == null)
            {
                AI.GotoState(EAnimalState.Idle);
                return;
            }

            if (OwnerAnimal.IsAttackableTargetInRange())
            {
                AI.GotoState(EAnimalState.Attack);
            }
            else
            {
                // Re-issues the move every update so the path follows the player's latest
                // position.
                OwnerAnimal.ChaseAttackTarget();
            }
        }
    }

    class AnimalStateAttack : AnimalState
    {
        public AnimalStateAttack(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            OwnerAnimal.InterruptMoving();
            OwnerAnimal.DoAttackTarget();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
            if (OwnerAnimal == null)
            {
                AI.GotoState(EAnimalState.Idle);
                return;
            }

            // Once the animation reports AttackDone, the monster swings again if still within 2
            // units and otherwise resumes the chase.
            if (!OwnerAnimal.IsAttacking)
            {
                if (OwnerAnimal.IsAttackableTargetInRange())
                {
                    OwnerAnimal.DoAttackTarget();
                }
                else
                {
                    AI.GotoState(EAnimalState.ChaseAttackTarget);
                }
                return;
            }

            // A Lerp factor of 0.3 closes 30% of the remaining turn per update; after three
            // updates the rotation is 1 - 0.7³ ≈ 66% of the way to facing the target.
            OwnerAnimal.Rotation = Quaternion.Lerp(OwnerAnimal.Rotation, Quaternion.LookRotation(OwnerAnimal.AttackableTarget.Position - OwnerAnimal.Position), 0.3f);
        }
    }

    class AnimalStateOutput : AnimalState
    {
        private float mElapsedTime = 0;
        public AnimalStateOutput(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
        {

        }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);
            mElapsedTime = 0;
            OwnerAnimal.InterruptMoving();
            // The position is sent after stopping, so it is the spot where the animal stands for
            // the whole output.
            NotifyOutputStartPosition();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
        }

        private void NotifyOutputStartPosition()
        {
            message.C2S_RUDP_Animal_OutputStart msg = new message.C2S_RUDP_Animal_OutputStart();
            msg.AnimalUniqueID = OwnerAnimal.GlobalUniqueID;
            msg.Position = message.ProtoUtil.PackVector3(OwnerAnimal.Position);
            GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_ANIMAL_OUTPUT_START, msg, (byte)message.ChannelType.ReliableSequenced);
        }
    }
}
