using UnityEngine;
using System;
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// One end of a door link. Leaving teleports the player who owns LeaveTrigger to the Target's
    /// EntryPoint, between a cut-in and a cut-out.
    /// </summary>
    public class DoorEntity : Entity
    {
        public DoorTrigger LeaveTrigger;
        public Transform EntryPoint;

        protected DoorEntity mTarget;
        public DoorEntity Target
        {
            get { return mTarget; }
            set { mTarget = value; }
        }

        // If true, this means we can enter the door,
        // and leave it to this point.
        // if false, this means we can only leave the door,
        // but couldn't enter it.
        protected bool mEnter = true;

        public void SetEnter(bool enter)
        {
            mEnter = enter;
        }

        public void Leave()
        {
            // No target yet (or never)
            if (mTarget == null)
            {
                return;
            }

            // Don't show the HUDActionGo UI
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK, 
                new object[]{UInt32.MaxValue, EHudPartState.Disable});

            // CutScene
            UICutSceneController.Instance.ShowCutIn(UIBaseScene.SceneUIRoot,
                GameMapsManager.instance.GetDefaultModeConfig().SceneCutInTime, OnCutInComplete, 0.35f);
        }

        /// <summary>
        /// Anything being carried is dropped or cancelled before the teleport, so it does not move
        /// along with the player.
        /// </summary>
        protected void OnCutInComplete()
        {
            if (LeaveTrigger.Owner.GetHoldGroup().IsHoldingAnimal())
            {
                // drop the animal
                LeaveTrigger.Owner.DropImmediately(false);
            }
            else if (LeaveTrigger.Owner.GetHoldGroup().IsHoldingBuilding())
            {
                // 如果正在移动建筑物，则应取消移动
                LeaveTrigger.Owner.CancelBuildingPickup();
            }

            LeaveTrigger.Owner.TeleportTo(mTarget.EntryPoint.position, mTarget.EntryPoint.rotation);

            UICutSceneController.Instance.ShowCutOut(UIBaseScene.SceneUIRoot,
                GameMapsManager.instance.GetDefaultModeConfig().SceneCutOutTime, OnCutOutComplete, 0.35f);
        }

        /// <summary>
        /// Re-enables the HUD part that Leave disabled. UInt32.MaxValue is the same part key sent
        /// there.
        /// </summary>
        protected void OnCutOutComplete()
        {
            // show HUDActionGo UI again
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.HUD_PART_LOCK,
                new object[] { UInt32.MaxValue, EHudPartState.Enable });
        }
    }
}
