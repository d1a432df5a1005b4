/*
 * Base leaf for the player AI actions; its nested cache holds one instance of each player request
 * kind, which subclasses fetch as user context data and refill instead of creating new requests.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    class AI_Base : TBTActionLeaf
    {
        protected class RequestCache
        {
            public PlayerRequestCrouch CrouchReq = new PlayerRequestCrouch();
            public PlayerRequestJump JumpReq = new PlayerRequestJump();
            public PlayerRequestWalking WalkingReq = new PlayerRequestWalking();
            public PlayerRequestDoAction DoActionReq = new PlayerRequestDoAction();
            public PlayerRequestSwapWeapon SwapWeaponReq = new PlayerRequestSwapWeapon();
            public PlayerRequestFire FireReq = new PlayerRequestFire();
            public PlayerRequestReloadWeapon ReloadWeaponReq = new PlayerRequestReloadWeapon();
        }
    }
}
