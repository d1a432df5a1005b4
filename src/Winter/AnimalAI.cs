/*
 * Handles two animal AI states and the state machine that holds them. The knocked-back state reads
 * the animal's current knockback distance, speed and direction on entry and shortens the distance
 * if a line trace hits something on the way. Each update it moves the animal part of the way, and
 * it returns to Idle once almost nothing is left. The set-free state adds nothing to its base.
 * AnimalAI registers nine states against its owner animal and wraps the integer state IDs with the
 * EAnimalState enum.
 */
using COW;
using SolneZa;
using UnityEngine;
using message;
using TsiU;

namespace Winter
{
  class AnimalStateKnockedBack : AnimalState
  {
    float mDistance;
    float mSpeed;
    Vector3 mDir = Vector3.zero;
    COW.HitObjectInfo mHitInfo;
    public AnimalStateKnockedBack(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
    {
    }

    public override void OnEnter(int PrevStateID)
    {
      base.OnEnter(PrevStateID);

      this.OwnerAnimal.InterruptMoving();

      this.OwnerAnimal.StartKnockBack();
      this.mDistance = this.OwnerAnimal.CurKnockBackInfo.distance;
      this.mSpeed = this.OwnerAnimal.CurKnockBackInfo.speed;
      this.mDir = this.OwnerAnimal.CurKnockBackInfo.dir;

      Vector3 pos = OwnerAnimal.Position;
      // The trace starts at a fixed height of 0.1 rather than at the animal's own height.
      pos.y = 0.1f;
      bool bSuc = PhysicsUtil.SingleLineCheck(pos, mDir, mDistance, PhysicsUtil.TraceFlag_All, ref mHitInfo);
      // A hit closer than the planned distance cuts the push to stop 1 unit short of it: with
      // distance 5 and a hit at 3, mDistance becomes 2.
      if (bSuc && mHitInfo.Distance < mDistance)
      {
        mDistance = mHitInfo.Distance - 1f;
      }
    }

    public override void OnExit(int NextStateID)
    {
      base.OnExit(NextStateID);
      // Fields are reset on exit, so each entry starts only from the values OnEnter reads.
      this.OwnerAnimal.StopKnockBack();
      this.mDistance = 0;
      this.mSpeed = 0f;
      this.mDir = Vector3.zero;
    }

    public override void OnUpdate(float fDt)
    {
      // Min clamps the last step so the push never overshoots: speed 10 and dt 0.1 give a step of
      // 1, but with 0.5 remaining the step is only 0.5.
      float moveDist = Mathf.Min(this.mSpeed * fDt, this.mDistance);
      this.OwnerAnimal.KnockBackDistance(this.mDir, moveDist);
      this.mDistance -= moveDist;

      // The 0.01 threshold absorbs float leftovers so the state still ends when the remainder is
      // not exactly zero.
      if (this.mDistance <= 0.01f)
      {
        this.AI.GotoState(EAnimalState.Idle);
      }
    }
  }

  class AnimalStateSetFree : AnimalState
  {
    public AnimalStateSetFree(StateMachine _Owner, EAnimalState id) : base(_Owner, (int)id)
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

  public class AnimalAI : StateMachine
  {
    public Animal OwnerAnimal;

    /// <summary>
    /// The 9 passed to the base matches the nine states added below.
    /// </summary>
    public AnimalAI(Animal owner)
        : base(9)
    {
      this.OwnerAnimal = owner;
      this.AddState(new AnimalStateIdle(this, EAnimalState.Idle));
      this.AddState(new AnimalStateControlled(this, EAnimalState.Controlled));
      this.AddState(new AnimalStateWanderAround(this, EAnimalState.WanderAround));
      this.AddState(new AnimalStateChaseAttackTarget(this, EAnimalState.ChaseAttackTarget));
      this.AddState(new AnimalStateAttack(this, EAnimalState.Attack));
      this.AddState(new AnimalStateOutput(this, EAnimalState.Output));
      this.AddState(new AnimalStateKnockedBack(this, EAnimalState.KnockedBack));
      this.AddState(new AnimalStateSetFree(this, EAnimalState.SetFree));
      this.AddState(new AnimalStateNetworkMove(this, EAnimalState.NetworkMove));
    }

    public override void Update(float fDt)
    {
      base.Update(fDt);
    }

    public void GotoState(EAnimalState state)
    {
      this.GotoState((int)state);
    }

    public bool IsInState(EAnimalState state)
    {
      // Compares against the current state ID only, so a pending transition does not count.
      return this.CurrentStateID == (int)state;
    }
  }
}
