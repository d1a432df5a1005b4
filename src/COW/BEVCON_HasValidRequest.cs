/*
 * Behaviour-tree precondition that holds whenever the behaviour working data carries any target
 * request; the request type is not checked.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    /// <summary>
    /// 行为树条件：存在有效的请求
    /// </summary>
    class BEVCON_HasValidRequest : TBTPreconditionLeaf
    {
        public override bool IsTrue(TBTWorkingData wData)
        {
            PlayerRequest req = wData.As<PlayerBevWorkingData>().TargetRequest;
            return req != null;
        }

    }
}
