/*
 * Idle action leaf: when no earlier action has set an output request, it outputs the cached
 * walking request with a zero moving direction, so the player stands still.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    /// <summary>
    /// Idle操作
    /// </summary>
    class AI_Idle : AI_Base
    {
        protected override int onExecute(TBTWorkingData wData)
        {
            var workingData = wData.As<PlayerAIWorkingData>();
            if (workingData.OutputRequest == null)
            {
                var reqCache = getUserContexData<RequestCache>(wData);
                PlayerRequest req = reqCache.WalkingReq; //持续走路的请求
                req.MovingDirection = Vector3.zero;
                workingData.OutputRequest = req;
            }

            return TBTReturnCode.SUCCEED;
        }
    }
}
