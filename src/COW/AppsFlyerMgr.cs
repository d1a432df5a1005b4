// Stands in for the game's wrapper over the AppsFlyer analytics SDK: no analytics service is
// reached here, so each tracked event is written to the log.
using message;
using UnityEngine;

namespace COW
{
    internal static class AppsFlyerMgr
    {
        public static void trackEventRegister(HTTP_RegisterReq req, bool isGuest)
        {
            Debug.Log("analytics: register " + req.nickname + (isGuest ? " (guest)" : " (facebook)"));
        }

        public static void trackEventLogin(HTTP_LoginRes res, bool isGuest)
        {
            Debug.Log("analytics: login " + res.account_id + (isGuest ? " (guest)" : " (facebook)"));
        }
    }
}
