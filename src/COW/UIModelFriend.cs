/*
 * Caches the player's friends, pending friend requests and account search results. Each list is
 * filled from an HTTP POST reply, and the change is announced with NotifyDataChanged and a one-bit
 * property ID. Add, remove, accept and reject calls post two account IDs; remove can refetch the
 * friends, and accept or reject refetch the pending requests. Login registers a TCP handler that
 * routes friend notifications to the model registered with UIModelManager, which raises a flag and
 * shows a localized floating text. Logout clears the three cached lists, so a later session starts
 * empty until the requests are made again.
 */
using SolneZa;
using message;
using System;
using System.Collections.Generic;
using System.Linq;
using TsiU;
using UnityEngine;

namespace COW
{
	class UIModelFriend : UIBaseModel
	{
        /// <summary>
        /// Passed as the timeout argument of every HTTP request this class makes.
        /// </summary>
        private const float TIMEOUT_FRIEND_REQUEST = 10f;

        //Whether unread FriendNotification exists
        public bool HasNotification = false;

        private float m_SyncFriendsInterval = 20.0f;
        /// <summary>
        /// Set to Time.time after each successful friend-list reply.
        /// </summary>
        private float m_LastSyncFriendsTime = 0.0f;
        /// <summary>
        /// The property IDs are distinct single bits (2, 4 and 8), so they can be combined into or
        /// tested against a mask.
        /// </summary>
        public const uint PropID_FriendListUpdate = (1 << 1);
        public const uint PropID_FriendRequestListUpdate = (1 << 2);
        public const uint PropID_SearchResultListUpdate = (1 << 3);

        /// <summary>
        /// The three lists are cleared and refilled in place rather than reassigned, so references
        /// obtained through the properties stay valid across refreshes.
        /// </summary>
        private List<AccountInfo> m_FriendList = new List<AccountInfo>();
        private List<AccountInfo> m_FriendRequestList = new List<AccountInfo>();
        private List<AccountInfo> m_SearchResultList = new List<AccountInfo>();

        private readonly object listLock = new object();

        public List<FriendNotification> m_Notifications = new List<FriendNotification>();

        public UIModelFriend()
        {
        }

        /// <summary>
        /// Marks that an unread notification exists and, for the three notification action types
        /// handled below, shows the sender's nickname followed by a localized message as floating
        /// text.
        /// </summary>
        public void AppendNotification(FriendNotification noti)
        {
            HasNotification = true;
            Debugger.Log("Friend.AppendNotification() from: " + noti.from.nickname + ", type " + noti.action_type);

            String content = String.Empty;
            switch(noti.action_type)
            {
                case EFriendActionType.REQUEST_NTF:
                    content = noti.from.nickname + LocManager.instance.DoLoc("UITXT_FRIEND_REQUEST_NOTIFY");
                    break;
                case EFriendActionType.CONFIRM_NTF:
                    content = noti.from.nickname + LocManager.instance.DoLoc("UITXT_FRIEND_CONFRIM_NOTIFY");
                    break;
                case EFriendActionType.REJECT_NTF:
                    content = noti.from.nickname + LocManager.instance.DoLoc("UITXT_FRIEND_REJECT_NOTIFY");
                    break;
            }

            // Any other action type leaves content empty, so no floating text is dispatched; the
            // flag is still set.
            if(String.Empty != content)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, content);
            }
        }

        /// <summary>
        /// Delivers to the instance that UIModelManager returns rather than to this object.
        /// </summary>
        private void OnFriendNotification(FriendNotification noti)
        {
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().AppendNotification(noti);
            
        }

        public List<AccountInfo> FriendList
        {
            get { return m_FriendList; }
        }

        public List<AccountInfo> FriendRequestList
        {
            get { return m_FriendRequestList; }
        }

        public List<AccountInfo> SearchResultList
        {
            get { return m_SearchResultList; }
        }

        /// <summary>
        /// Linear search of the friend list only; returns null for accounts not in it, including
        /// pending requesters and search results.
        /// </summary>
        public string GetUserName(ulong userId)
        {
            if (null != m_FriendList)
            {
                foreach (AccountInfo ai in m_FriendList)
                {
                    if (userId == ai.account_id)
                    {
                        return ai.nickname;
                    }
                }
            }
            return null;
        }

        public override uint GetModelType()
        {
            return (uint)UIModelId.Friend;
        }

        public override void Login(params object[] data)
        {
            base.Login(data);

            // Friend notifications reach this model only after Login has registered the handler.
            SingletonModule<ServiceConnectionManager>.instance.Client.RegisterHandler<FriendNotification>(
                (uint)ServiceMessageTypeTCP.FriendNotification, OnFriendNotification);
        }

        public override void Logout(params object[] data)
        {
            base.Logout(data);

            // reset cache
            m_FriendList.Clear();
            m_FriendRequestList.Clear();
            m_SearchResultList.Clear();
        }

        public void RequestFriends()
        {
            // The request body is left at its defaults; no account ID is set on it before posting.
            AccountIDReq accountIDReq = new AccountIDReq();
            TSingleton<HttpManager>.instance.RequestPost<AccountInfoSliceRes>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.GetFriends.ToString(), accountIDReq,
                (HttpErrorCode errorCode, object res) =>
                {
                    ProcessFriendRes(errorCode, res);
                },
                TIMEOUT_FRIEND_REQUEST);
        }

        /// <summary>
        /// Runs as the GetFriends reply callback. On success the list is rebuilt and listeners are
        /// told, even when the reply has no accounts. On failure a dialog is shown and the cached
        /// list is left as it was.
        /// </summary>
        private void ProcessFriendRes(HttpErrorCode errorCode, object res)
        {
            Debugger.Log("ProcessFriendRes(), errorcode = " + errorCode);
            if (HttpErrorCode.Success == errorCode)
            {
                AccountInfoSliceRes friendRes = (AccountInfoSliceRes)res;
                if (null != friendRes.accounts && friendRes.accounts.Length > 0)
                {
                    // Sorting by account_id gives a fixed display order: replies with IDs 30, 10,
                    // 20 are stored as 10, 20, 30.
                    Array.Sort(friendRes.accounts, (AccountInfo x, AccountInfo y) =>
                    {
                        return x.account_id.CompareTo(y.account_id);
                    });
                    m_FriendList.Clear();
                    foreach (AccountInfo ai in friendRes.accounts)
                    {
                        m_FriendList.Add(ai);
                    }
                    Debug.Log("ProcessFriendRes(): friends count: " + m_FriendList.Count);
                }
                else
                {
                    m_FriendList.Clear();
                }
                NotifyDataChanged(PropID_FriendListUpdate);
                // Only successful replies update the sync time; failures leave the previous value.
                m_LastSyncFriendsTime = Time.time;
            }
            else
            {
                DialogManager.ShowUIDialogInfo(null, LocManager.instance.DoLoc("TXT_LOBBY_FRIEND_NO_CONTENT_DESC"));
            }
        }

        /// <summary>
        /// Failed searches change nothing and notify nobody; a successful reply with no accounts
        /// clears the results and still notifies.
        /// </summary>
        public void RequestFindFriends(string queryText)
        {
            GeneralQueryReq req = new GeneralQueryReq();
            req.text = queryText;
            TSingleton<HttpManager>.instance.RequestPost<AccountInfoSliceRes>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.SearchAccount.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestFindFriends(), errorcode = " + errorCode);
                    if (HttpErrorCode.Success == errorCode)
                    {
                        var searchRes = (AccountInfoSliceRes)res;
                        // A null reply or a null accounts array is treated as zero results rather
                        // than as an error.
                        if (null == searchRes || null == searchRes.accounts)
                        {
                            m_SearchResultList.Clear();
                            Debugger.LogWarning("FindFriends(), searchRes is null.");
                        }
                        else
                        {
                            m_SearchResultList.Clear();
                            if (searchRes.accounts.Length > 0)
                            {
                                foreach (AccountInfo ai in searchRes.accounts)
                                {
                                    m_SearchResultList.Add(ai);
                                }
                            }
                        }
                        NotifyDataChanged(PropID_SearchResultListUpdate);
                    }
                },
                TIMEOUT_FRIEND_REQUEST);
        }

        /// <summary>
        /// Mirrors RequestFindFriends: a successful reply replaces the pending list and raises
        /// PropID_FriendRequestListUpdate, while a failure leaves it untouched.
        /// </summary>
        public void RequestFriendPendingRequests()
        {
            AccountIDReq req = new AccountIDReq();
            TSingleton<HttpManager>.instance.RequestPost<AccountInfoSliceRes>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.GetFriendRequests.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestFriendPendingRequests(), errorcode = " + errorCode);
                    if (HttpErrorCode.Success == errorCode)
                    {
                        var pendingRes = (AccountInfoSliceRes)res;
                        if (null == pendingRes || null == pendingRes.accounts)
                        {
                            m_FriendRequestList.Clear();
                            Debugger.LogWarning("RequestFriendPendingRequests(), pendingRes is null.");
                        }
                        else
                        {
                            m_FriendRequestList.Clear();
                            if (pendingRes.accounts.Length > 0)
                            {
                                foreach (AccountInfo ai in pendingRes.accounts)
                                {
                                    m_FriendRequestList.Add(ai);
                                }
                            }
                        }
                        NotifyDataChanged(PropID_FriendRequestListUpdate);
                    }
                },
                TIMEOUT_FRIEND_REQUEST);
        }

        /// <summary>
        /// Posts the two IDs as subject and object; the reply is only logged, and no list is
        /// refreshed.
        /// </summary>
        public void RequestAddFriend(ulong subjectId, ulong objectId)
        {
            TwoAccountIDsReq req = new TwoAccountIDsReq();
            req.subject_id = subjectId;
            req.object_id = objectId;
            TSingleton<HttpManager>.instance.RequestPost<HTTP_BaseRequest>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.AddFriend.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestAddFriend(), errorcode = " + errorCode);
                },
                TIMEOUT_FRIEND_REQUEST);
            // Dispatched right after the post is queued, so the toast appears whatever the reply
            // turns out to be.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("UITXT_FRIEND_REQUEST_SENT"));
        }

        /// <summary>
        /// When updateAfterAction is true and the removal succeeds, the friend list is refetched
        /// through RequestFriends, which then raises PropID_FriendListUpdate.
        /// </summary>
        public void RequestRemoveFriend(ulong subjectId, ulong objectId, bool updateAfterAction)
        {
            TwoAccountIDsReq req = new TwoAccountIDsReq();
            req.subject_id = subjectId;
            req.object_id = objectId;
            TSingleton<HttpManager>.instance.RequestPost<HTTP_BaseRequest>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.RemoveFriend.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestRemoveFriend(), errorcode = " + errorCode);
                    if (HttpErrorCode.Success == errorCode && updateAfterAction)
                    {
                        RequestFriends();
                    }
                },
                TIMEOUT_FRIEND_REQUEST);
        }

        /// <summary>
        /// A successful confirm refetches only the pending requests; the friend list is not
        /// refreshed here, so it changes only on the next RequestFriends.
        /// </summary>
        public void RequestAcceptFriend(ulong subjectId, ulong objectId)
        {
            TwoAccountIDsReq req = new TwoAccountIDsReq();
            req.subject_id = subjectId;
            req.object_id = objectId;
            TSingleton<HttpManager>.instance.RequestPost<HTTP_BaseRequest>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.ConfirmFriend.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestAcceptFriend(), errorcode = " + errorCode);
                    if (HttpErrorCode.Success == errorCode)
                    {
                        RequestFriendPendingRequests();
                    }
                },
                TIMEOUT_FRIEND_REQUEST);
            // As in RequestAddFriend, this text is shown before the reply arrives.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("UITXT_FRIEND_CONFRIM_SENT"));
        }

        /// <summary>
        /// A successful decline likewise refetches the pending requests, whose reply replaces
        /// m_FriendRequestList.
        /// </summary>
        public void RequestRejectFriendRequest(ulong subjectId, ulong objectId)
        {
            TwoAccountIDsReq req = new TwoAccountIDsReq();
            req.subject_id = subjectId;
            req.object_id = objectId;
            TSingleton<HttpManager>.instance.RequestPost<HTTP_BaseRequest>(GameConfig.ServerAddr,
                ServiceMessageTypeHTTP.DeclineFriend.ToString(), req,
                (HttpErrorCode errorCode, object res) =>
                {
                    Debugger.Log("RequestRejectFriendRequest(), errorcode = " + errorCode);
                    if (HttpErrorCode.Success == errorCode)
                    {
                        RequestFriendPendingRequests();
                    }
                },
                TIMEOUT_FRIEND_REQUEST);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("UITXT_FRIEND_REJECT_SENT"));
        }

        /// <summary>
        /// Answers from the cached friend list, so the result is only as current as the last
        /// successful RequestFriends reply; before any reply or after Logout it returns false.
        /// </summary>
        public bool IsFriend(ulong targetAccountID)
        {
            foreach (var fri in FriendList)
            {
                if (fri.account_id == targetAccountID)
                {
                    return true;
                }
            }
            return false;
        }

    };
}
