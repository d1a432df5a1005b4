/*
 * A locally simulated NPC that walks the match grid through a PathFollower and is steered by an
 * NPCAI state machine. Spawn must run first: it activates the object, finds the grid at its
 * position, attaches and initialises the path follower, builds the AI and enters Idle; before
 * that, OnUpdate does nothing. Command_MoveTo stores a target and a tutorial job and enters Move,
 * which calls MoveToTarget; when the path ends, OnStopMove clears the target and tells the job it
 * is done. The NPC also acts as a tip provider, supplying talk text and a screen position for
 * NPC_TALK tips until it dies.
 */
using System;
using UnityEngine;
using TsiU;
using SolneZa;
using COW;
using PathFind;

namespace Winter
{
    public class OfflineNPC : Entity, ITipInfoProvider_GSTalk, ITipInfoProvider_Common
    {
        protected MatchGrid mMatchGrid;
        PathFollower mPathFollower;
        Vector3 mMoveTarget = Vector3.zero;
        NPCAI mAI;
        Animator mAnimator;
        bool mIsDead = false;
        TutorialJobBase mCommandJob;
        string TalkContent;
        
        public OfflineNPC()
            :base()
        {
        }

        public MatchGrid GetMatchGrid()
        {
            return mMatchGrid;
        }

        public override void OnUpdate(float gameTime, float deltaTime)
        {
            if(!this.isActiveAndEnabled || mAI == null)
                return;

            this.mAI.Update(deltaTime);

            if(this.mAnimator != null)
            {
                // Feeds the path follower's current speed to the animator each update;
                // InterruptMoving sets it to 0 directly.
                this.mAnimator.SetFloat("Speed", this.mPathFollower.CurrentSpeed);
            }
        }

        public void Spawn()
        {
            this.gameObject.SetActive(true);

            this.mMatchGrid = MatchGridManager.instance.GetMatchGridByPos(this.Position);
 
            this.mPathFollower = this.gameObject.AddComponent<PathFollower>();
            // Path requests go through the grid's request manager, so the NPC must spawn over a
            // grid.
            this.mPathFollower.Init(this.mMatchGrid.mPathRequestManager);

            NeedUpdate = true;

            mAI = new NPCAI(this);

            this.mAnimator = gameObject.GetComponentInChildren<Animator>();

            this.StartBehaviour();
        }

        public void Die()
        {
            GameObject.Destroy(this.gameObject);
            // Unity's Destroy takes effect at the end of the frame, and the flag makes TipIsValid
            // return false from now on.
            mIsDead = true;
        }

        public void StartBehaviour()
        {
            this.mAI.GotoState(ENPCState.Idle);
        }

        public void StopBehaviour()
        {
        }

        public bool IsMoving()
        {
            return this.mPathFollower.IsMoving 
                || this.mPathFollower.HasPendingMoveRequest;
        }

        public void StartRandomMove()
        {
            // The int overload gives 2, 3 or 4, and the angle is in radians, so the target lies on
            // a circle of that radius in the XZ plane.
            float moveDistance = UnityEngine.Random.Range(2, 5);
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            Vector3 targetPos = this.Position
                        + new Vector3(Mathf.Cos(angle) * moveDistance, 0, Mathf.Sin(angle) * moveDistance);

            this.mPathFollower.StartMove(targetPos);
        }

        public void InterruptMoving()
        {
            this.mPathFollower.InterruptMoving();

            if(this.mAnimator != null)
            {
                this.mAnimator.SetFloat("Speed", 0f);
            }
        }

        public void MoveToTarget()
        {
            this.mPathFollower.StartMove(this.mMoveTarget);
        }

        public void OnStopMove()
        {
            // Resetting to zero marks that no command target is pending.
            this.mMoveTarget = Vector3.zero;

            if(this.mCommandJob != null)
            {
                this.mCommandJob.OnJobDone();
            }
        }

        public void Command_MoveTo(Vector3 target, TutorialJobBase job)
        {
            this.mMoveTarget = target;
            this.mCommandJob = job;

            // The target must be stored before the switch, since Move's OnEnter reads it through
            // MoveToTarget.
            mAI.GotoState(ENPCState.Move);
        }

        public void GSTalkLocal(string content)
        {
            this.TalkContent = content;

            // The tip receives this NPC as its provider, then reads the text back through
            // TipGetContent and the position through GetScreenSpacePosition.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((ushort)EventID.NPC_TALK, 
                new object[] {
                    ETipType.GSTalk,
                    this
                });
        }

        public string TipGetContent()
        {
            return this.TalkContent;
        }

        public bool TipIsValid(ETipType tipType)
        {
            return !this.mIsDead;
        }

        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            return GameFacade.GetLocalCamera().WorldToScreenPoint(this.Position);
        }
    }
}
