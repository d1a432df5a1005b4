/*
 * Action leaf that turns the local user's drag input into a walking request, using the main camera
 * to orient the direction and writing the resulting speed factor onto the cached walking request.
 */
using UnityEngine;
using SolneZa;
using TsiU;

namespace COW
{
    /// <summary>
    /// 在 UserController作为输入，进行AI行为
    /// </summary>
    class AI_UserControl : AI_Base
    {
        protected override int onExecute(TBTWorkingData wData)
        {
            var workingData = wData.As<PlayerAIWorkingData>();
            UserControlHandler ctrl = wData.As<PlayerAIWorkingData>().UserController;
            // Without a controller it still succeeds but leaves OutputRequest as it was, so
            // another leaf such as AI_Idle can fill it.
            if (ctrl == null)
            {
                return TBTReturnCode.SUCCEED;
            }

            PlayerRequest req = null;
            var reqCache = getUserContexData<RequestCache>(wData);

            if (req == null)
            {
                req = reqCache.WalkingReq;
            }

            if (req != null)
            {
                float maxSpeedFactor = 5; 
                float speedFactor;
                float maxDraggingDistanceInCenti = 100;
                req.MovingDirection = ctrl.GetShiftedDirectionWithCamera(Camera.main, maxSpeedFactor,
                    maxDraggingDistanceInCenti, out speedFactor);

                reqCache.WalkingReq.SpeedFactor = speedFactor;
            }

            workingData.OutputRequest = req;

            return TBTReturnCode.SUCCEED;
        }

    }
}
