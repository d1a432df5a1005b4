/*
 * Loads another map when activated, going forward into exploration or back home depending on
 * mType. OnStart asks ExploreManager for the target map and spawner, and OnTargetMapIDUpdate can
 * retarget the trigger or remove it. Activate advances or stops exploration, selects the map,
 * saves the local player, notifies the server of leaving, and cuts to the new game.
 */
using UnityEngine;
using SolneZa;
using TsiU;

namespace COW
{
    public class ExploreSceneTrigger : TriggerBase
    {
        public ELoadSceneTriggerType mType = ELoadSceneTriggerType.EForward;
        public int mTargetSpawnerID = -1;
        /// <summary>
        /// -1 means no target; Activate then logs and does nothing.
        /// </summary>
        protected int mTargetMapID = -1;


        public bool IsReturnHomeTrigger
        {
            get
            {
                return mType == ELoadSceneTriggerType.EBackward;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (mType == ELoadSceneTriggerType.EForward)
            {
                mTargetMapID = TSingleton<Winter.ExploreManager>.instance.GetNextExploreMapID();
                mTargetSpawnerID = TSingleton<Winter.ExploreManager>.instance.GetNextExploreSpawnerID();
            }
            else
            {
                mTargetMapID = TSingleton<Winter.ExploreManager>.instance.GetBackHomeMapID();
                mTargetSpawnerID = TSingleton<Winter.ExploreManager>.instance.GetBackHomeSpawnerID();
            }
        }

        /// <summary>
        /// Exploration state and the selected map are set before the player is saved and the scene
        /// is loaded.
        /// </summary>
        public override void Activate()
		{
			if (mTargetMapID == -1)
			{
				BSLog.GeneralError("[LoadSceneTrigger.Activate]invalid target map!");
				return;
			}

			if (mType == ELoadSceneTriggerType.EForward)
			{
				TSingleton<Winter.ExploreManager>.instance.ExploreForward();
			}
			else
			{
				TSingleton<Winter.ExploreManager>.instance.StopExplore();
			}

			TSingleton<GameMapsManager>.instance.SetSelectedMapByID(mTargetMapID);
			SavePlayerInfoLocally();
			GameFacade.LeaveServerNotify();
			CutInAndLoad();
		}

        /// <summary>
        /// Returns false for forward triggers; otherwise it activates and returns true.
        /// </summary>
        public bool GoBackToFarm()
        {
            if (!IsReturnHomeTrigger)
            {
                return false;
            }
            Activate();
            return true;
        }
        void SavePlayerInfoLocally()
        {
            Player p = GameFacade.CurrentLocalPlayer();
            // InfoVersion is incremented before the player info is written to disk.
            p.InfoVersion++;
            Winter.SaveLoadManager.instance.SavePlayerInfoToDisk(p, true);
        }

        void CutInAndLoad()
        {
            MatchGameInitParam playerParams = new MatchGameInitParam();
            playerParams.PrecacheHeroIDs.Add(GameFacade.CurrentLocalPlayer().HeroID);
            playerParams.SpawnerID = mTargetSpawnerID;
            System.Type clazz = typeof(SingleplayerGame);
            // Online, non-cave maps load MultiplePlayerGameBattle; caves and offline games load
            // SingleplayerGame.
            if (GameFacade.IsOnlineGameFlag && TSingleton<GameMapsManager>.instance.GetGameMapModeType(mTargetMapID) != EGameModeType.Cave)
		    {
			    clazz = typeof(MultiplePlayerGameBattle);
		    }
            GameFacade.CutInAndLoad(clazz, playerParams);
        }

        /// <summary>
        /// A mapID of -1 destroys the trigger; a spawnerID of -1 keeps the current spawner.
        /// </summary>
        public void OnTargetMapIDUpdate(int mapID, int spawnerID)
        {
            if (mapID == -1)
            {
                Object.Destroy(this.gameObject);
                return;
            }
            mTargetMapID = mapID;
            if (spawnerID != -1)
            {
                mTargetSpawnerID = spawnerID;
            }
        }
    }//end class
}//end namespace
