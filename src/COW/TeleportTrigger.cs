/*
 * On activation, looks up the destination spawner by ID and plays a cut-in transition. When the
 * transition completes, it teleports the owning player to the spawner's position and rotation,
 * then plays the cut-out. The spawner is kept in a field between Activate and the callback.
 */
namespace COW
{
    using UnityEngine;
    
    
    internal class TeleportTrigger : TriggerBase
    {
        private Spawner _destSpawer;
        
        /// <summary>
        /// With -1 left in place, the lookup is expected to find no spawner, and Activate logs and
        /// stops.
        /// </summary>
        public int mTargetSpawnerID = -1;
        
        public TeleportTrigger()
        {
        }
        
        public override void Activate()
        {
            this._destSpawer = SpawnerManager.instance.GetSpawner(this.mTargetSpawnerID);
            if ((this._destSpawer == null))
            {
                SolneZa.BSLog.GeneralError("TeleportTrigger]Failed to find spawner: {0}", this.mTargetSpawnerID);
                // Returning here skips the transition entirely, so OnCutInComplete never runs with
                // a null spawner.
                return;
            }
            UICutSceneController.Instance.ShowCutIn(SolneZa.UIBaseScene.SceneUIRoot, GameMapsManager.instance.GetDefaultModeConfig().SceneCutInTime, new System.Action(this.OnCutInComplete), 0.35f);
        }
        
        private void OnCutInComplete()
        {
            // mOwnerPlayer is set by TriggerBase on collider enter or through SetOwner, and it
            // must be set before this runs.
            this.mOwnerPlayer.TeleportTo(this._destSpawer.Position, this._destSpawer.Rotation);
            UICutSceneController.Instance.ShowCutOut(SolneZa.UIBaseScene.SceneUIRoot, GameMapsManager.instance.GetDefaultModeConfig().SceneCutOutTime, null, 0.35f);
        }
    }
}
