/*
 * Defines a pet animal tied to the farm owner player. The owner is looked up lazily and cached,
 * and a PLAYER_REMOVED handler registered on start and unregistered on destroy clears the cache
 * when that player leaves. The pet wanders to random points around the owner rather than around
 * itself, and its animator gets integer 2 while moving and 0 while still.
 */
using COW;
using SolneZa;
using message;
using System;
using UnityEngine;

namespace Winter
{
  public class AnimalPet : Animal
  {
    Player mOwner;
    public Player Owner
    {
      get
      {
        // The lookup runs again on any read after OnRemovePlayer has cleared the cache.
        if (mOwner == null)
        {
          this.mOwner = FarmManager.instance.GetFarmOwnerPlayer();
        }
        return this.mOwner;
      }
    }

    protected override void OnStart()
    {
      base.OnStart();
      GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.PLAYER_REMOVED, new EventDispatcher.EventHandler(OnRemovePlayer));
    }

    protected override void OnOnDestroy()
    {
      base.OnOnDestroy();
      GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.PLAYER_REMOVED, new EventDispatcher.EventHandler(OnRemovePlayer));
    }

    private void OnRemovePlayer(params object[] data)
    {
      if (mOwner != null)
      {
        // remove an online player
        Player _player = (Player)data[1];
        if (mOwner == _player)
        {
          this.mOwner = null;
        }
      }
    }


    public override void WanderAround()
    {
      if (Owner != null)
      {
        // The int overload excludes the max, so the distance is 2, 3 or 4 units from the owner.
        float _dist = UnityEngine.Random.Range(2, 5); // [min, max) int
        float _rot = UnityEngine.Random.Range(0.0f, 2.0f * UnityEngine.Mathf.PI);
        // Picks a point on a circle of that radius around the owner, with an angle drawn over a
        // full turn.
        Vector3 _dest = Owner.Position + new Vector3(UnityEngine.Mathf.Cos(_rot) * _dist, 0.0f, UnityEngine.Mathf.Sin(_rot) * _dist);
        this.MoveTo(_dest);
      }
    }

    protected override void AnimtorSetMove(float speed)
    {
      if (speed > 0.0f)
      {
        this.MyAnimator.SetInteger("animation", 2);
      }
      else
      {
        this.MyAnimator.SetInteger("animation", 0);
      }
    }
  }
}
