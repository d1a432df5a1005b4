/*
 * Loading step that asks the login model for the game server of the match owner in GameConfig,
 * then waits for the find-result event. Without the online service flag it neither registers nor
 * requests, and it finishes on its first update. Otherwise it keeps running until the event
 * arrives. It then finishes if a server was found and raises an exception if not.
 */
using System;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    public class LoadingProcessFindGS : LoadingProcess
    {
        private bool done = false;
        private bool found = false;

        public LoadingProcessFindGS()
        {

        }

        public override bool IsMainProcess()
        {
            return true;
        }

        protected override void OnStartProcess()
        {
            if (GameFacade.HasOnlineServiceFlag)
            {
                GameFacade.RegisterEvent(EventID.FIND_GS_RESULT, OnGSFindResult);
                ulong matchOwnerId = GameConfig.GameServerMatchOwnerID;
                UIModelLogin login = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
                login.RequestGameServerInfoByUserId(matchOwnerId);
            }
        }

        protected override EProcessStatus OnUpdateProcess()
        {
            if (!GameFacade.HasOnlineServiceFlag)
            {
                return EProcessStatus.Finished;
            }

            if (!done)
            {
                return EProcessStatus.Running;
            }

            if (found)
            {
                return EProcessStatus.Finished;
            }

            return EProcessStatus.Exception;
        }

        /// <summary>
        /// The same flag test as OnStartProcess guards this, so the flag must not change between
        /// start and cleanup.
        /// </summary>
        protected override void OnCleanProcess()
        {
            if (GameFacade.HasOnlineServiceFlag)
            {
                GameFacade.UnRegisterEvent(EventID.FIND_GS_RESULT, OnGSFindResult);
            }
        }

        private void OnGSFindResult(params object[] data)
        {
            bool b = (bool)data[0];
            done = true;
            found = b;
            Debugger.Log("OnGsFindResult() " + b);
        }
    }
}
