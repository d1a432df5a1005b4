/*
 * Drives the lobby screen where a team is put together before matchmaking. It builds up to six
 * member slots from its view, shows a friend list for invites, and keeps the slots in step with
 * team messages from the lobby server. When bound with data and shown, a leader asks the server
 * for a group, and the group id in the reply unlocks invites. Queued friend actions then run one
 * step per frame in Update, and an accepted invite leads to a prepare-match request that lists
 * every member. Incoming prepare-match notifications rebuild, kick or drop slots, and a ready
 * command saves the team and moves on. The account-to-slot dictionary and the slot bindings are
 * shared state that every join and clear updates together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolneZa;

namespace COW
{
    /// <summary>
    /// Implements UILobbyFriendListItemHandler so the friend list view, which receives this
    /// controller in OnUIInit, can route item clicks back into OnFriendItemAction.
    /// </summary>
    public class UILobbyBuildTeamController : UIBaseController, UILobbyFriendListItemHandler
    {
        private UILobbyBuildTeamView            m_View                      = null;
        /// <summary>
        /// Set from the first binding parameter. It decides whether kick controls, the ready button
        /// and the initial group request are enabled.
        /// </summary>
        private bool                            m_bIsTeamLeader             = false;
        private UILobbyFriendListCommonView     m_FriendListView            = new UILobbyFriendListCommonView();
        /// <summary>
        /// Friend actions waiting for Update. Only the head is worked on, and it stays at the front
        /// until its IsDone turns true.
        /// </summary>
        private Queue<FriendItemAction>         m_queueItemActions          = new Queue<FriendItemAction>();

        /// <summary>
        /// Slots in view order. Index 0 is where the team leader is placed, so code that skips the
        /// first element deals only with members.
        /// </summary>
        private List<LobbyTeamPlayerUISlot>     m_listPlayerSlot            = new List<LobbyTeamPlayerUISlot>();
        /// <summary>
        /// Reverse lookup from account id to the slot showing that player. JoinNewPlayer adds
        /// entries and ClearSlotBinding removes them. A key here means the player already counts as
        /// in the team.
        /// </summary>
        private Dictionary<ulong, LobbyTeamPlayerUISlot>
                                                m_dictAccountIdToSlot       = new Dictionary<ulong, LobbyTeamPlayerUISlot>();

        /// <summary>
        /// Reused for every prepare-match send. Each sender sets cmd, aid, groupid, allaids and
        /// infos before sending, so no value carries over from an earlier request.
        /// </summary>
        private TCP_TeamPrepareMatchReqRes      m_tcpPrepareMatchReq        = new TCP_TeamPrepareMatchReqRes();
        /// <summary>
        /// Reused for the initial group request sent from OnUIShow.
        /// </summary>
        private TCP_TeamInviteReqRes            m_tcpTeamInviteReqRes       = new TCP_TeamInviteReqRes();

        //------------------------------------------------------------------------
        public UILobbyBuildTeamController()
        {
        }

        //------------------------------------------------------------------------
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_BUILD_TEAM;
        }

        //------------------------------------------------------------------------
        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UILobbyBuildTeamView>();

            // Passes this controller as the item handler, so actions on list entries come back to
            // OnFriendItemAction.
            m_FriendListView.Init(m_View.ScrollViewGM, m_View.ScrollViewPanel, m_View.GridGM, "FriendListTeamTweenId", this, EventID.UI_LOBBY_FRIEND_LIST_RESULT_READY, m_View.SpriteTabBody.transform, "TXT_LOBBY_FRIEND_NO_CONTENT_DESC");

            {
                m_listPlayerSlot.Clear();

                // Looks for the children SpriteMember1 to SpriteMember6 and stops at the first
                // gap. If SpriteMember4 is missing, the list holds three slots even when
                // SpriteMember5 exists.
                for (int iSlot = 1; iSlot <= 6; ++iSlot)
                {
                    var trPlayerSlot = m_View.widgetItem.transform.Find("SpriteMember" + iSlot);
                    if (null == trPlayerSlot)
                    {
                        break;
                    }

                    // Each slot gets a distinct name suffix from its 1-based position.
                    m_listPlayerSlot.Add(LobbyTeamPlayerUISlot.InstantiateItem(trPlayerSlot.gameObject, true, "BuildTeamPlayerSlot" + iSlot));
                }
            }

            EventDelegate.Add(m_View.BtnGoBack.onClick, OnGoBack);
            EventDelegate.Add(m_View.BtnReady.onClick, OnReady);
        }

        //------------------------------------------------------------------------
        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            m_FriendListView.OnViewDestroy();
        }

        //------------------------------------------------------------------------
        protected override void OnUIDynBindingData(params object[] InParams)
        {
            base.OnUIDynBindingData(InParams);

            // A missing parameter means not a leader. A first parameter that is not a bool would
            // throw on the cast.
            m_bIsTeamLeader = (InParams.Length > 0) ? (bool)InParams[0] : false;

            // Resetting the group id to 0 makes OnFriendItemAction refuse invites until the
            // CmdInit reply stores the real id.
            LobbyManager.instance.SetTeamGroupId(0);

            // Paired with the unregister calls in OnUIHide.
            LobbyManager.RegisterEvent(EventID.UI_TEAM_INVITATION_NOTIFY, OnInvitationNotify);
            LobbyManager.RegisterEvent(EventID.UI_TEAM_PREPARE_MATCH_NOTIFY, OnPrepareMatchNotify);
        }

        //------------------------------------------------------------------------
        protected override bool OnUIShow()
        {
            bool bRet = base.OnUIShow();

            for (int i = 0; i < m_listPlayerSlot.Count; ++i)
            {
                // Slot 0 holds the leader and never gets a kick callback. Other slots get one only
                // on the leader's client, so members have no kick control.
                if (i >= 1 && m_bIsTeamLeader)
                {
                    m_listPlayerSlot[i].SetupControl(OnKickOffPlayer);
                }
                else
                {
                    m_listPlayerSlot[i].SetupControl(null);
                }
            }

            // Each showing starts with no players bound, so members left from an earlier showing
            // are dropped before the server's state is rebuilt.
            ClearAllSlotBinding();

            m_FriendListView.ShowListResult(LobbyManager.EFriendListType.GamerForBuildingTeam, null, false);

            m_View.BtnReady.SetVisible(m_bIsTeamLeader);

            if (m_bIsTeamLeader)
            {
                // Asks the server for a new group. ivaid and groupid are 0 because nobody is
                // invited yet and no group exists. The reply is handled as CmdInit in
                // OnInvitationNotify.
                m_tcpTeamInviteReqRes.cmd = (int)ELobbyTeamSubCmd.CmdInit;
                m_tcpTeamInviteReqRes.aid = LobbyManager.instance.GetAccountId();
                m_tcpTeamInviteReqRes.ivaid = 0;
                // The selected map mode is sent as a 16-bit value.
                m_tcpTeamInviteReqRes.md = (UInt16)TsiU.TSingleton<GameMapsManager>.instance.GetSelectedGameMapModeType();
                m_tcpTeamInviteReqRes.groupid = 0;
                m_tcpTeamInviteReqRes.ainfo = null;

                LobbyManager.SendTcpRequest(ELobbyProtoCommand.ProtoGroupInvite, m_tcpTeamInviteReqRes);
            }

            return bRet;
        }

        //------------------------------------------------------------------------
        protected override bool OnUIHide()
        {
            bool bRet = base.OnUIHide();

            LobbyManager.UnregisterEvent(EventID.UI_TEAM_INVITATION_NOTIFY, OnInvitationNotify);
            LobbyManager.UnregisterEvent(EventID.UI_TEAM_PREPARE_MATCH_NOTIFY, OnPrepareMatchNotify);

            return bRet;
        }

        //------------------------------------------------------------------------
        public void OnFriendItemAction(EFrientItemAction InActionType, UILobbyFriendsItemViewExt InItemExt)
        {
            // A missing group id is checked first, then a player who is already bound to a slot,
            // so duplicate invites never reach the queue.
            if (LobbyManager.instance.GetTeamGroupId() == 0)
            {
                DialogManager.ShowUIDialogInfo(null, TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_TEAM_NOT_READY_DESC"));
            }
            else if (null != GetPlayerSlot(InItemExt.GetAccountId()))
            {
                DialogManager.ShowUIDialogInfo(null, TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_PLAYER_ALREADY_IN_TEAM_DESC", InItemExt.GetAccountName()));
            }
            else
            {
                m_queueItemActions.Enqueue(new FriendItemAction(InActionType, InItemExt));
                // Turning the component on lets Update drain the queue. Update turns it off again
                // once the queue is empty.
                enabled = true;
            }
        }

        //------------------------------------------------------------------------
        public void Update()
        {
            // Works only on the head action, at most one step per call, so actions are handled
            // strictly in arrival order.
            if (m_queueItemActions.Count == 0)
            {
                enabled = false;
                return;
            }

            FriendItemAction curAction = m_queueItemActions.Peek();
            // A finished head is removed, and the next action waits for the following call.
            if (curAction.IsDone)
            {
                m_queueItemActions.Dequeue();
                return;
            }

            if (curAction.IsProcessed)
            {
                // Processed but not done (Result not ready yet): wait
                return;
            }

            EFrientItemAction actionType = curAction.ItemActionType;
            // Only invites do work here. Other action types are simply marked processed and then
            // wait at the head, like an invite whose result is pending.
            if (actionType == EFrientItemAction.Invite)
            {
                // The friend list is told only when the lobby manager reports success. Either way
                // the action is marked processed below and stays queued until its IsDone turns
                // true.
                if (LobbyManager.instance.Friend_DoItemAction(curAction))
                {
                    m_FriendListView.OnFriendItemActionDone(curAction);
                }
            }

            curAction.IsProcessed = true;
        }

        //------------------------------------------------------------------------
        private void ClearAllSlotBinding()
        {
            // Passes false to skip the unbind animation, then empties the lookup so that both
            // records of membership agree.
            m_listPlayerSlot.ForEach(x => x.ClearBinding(false));

            m_dictAccountIdToSlot.Clear();
        }

        //------------------------------------------------------------------------
        private void ClearSlotBinding(LobbyTeamPlayerUISlot InSlot, bool InDoUnboundAnimation = true)
        {
            // Clearing a slot that holds no player does nothing. The dictionary entry is removed
            // first, while the slot still reports its account id.
            if (InSlot.IsBoundWithPlayer())
            {
                m_dictAccountIdToSlot.Remove(InSlot.GetAccountId());

                InSlot.ClearBinding(InDoUnboundAnimation);
            }
        }

        //------------------------------------------------------------------------
        private LobbyTeamPlayerUISlot GetPlayerSlot(ulong InAccountId)
        {
            // Returns null for accounts with no slot. Callers use this both to test membership and
            // to find the slot to clear.
            LobbyTeamPlayerUISlot Ret = null;
            m_dictAccountIdToSlot.TryGetValue(InAccountId, out Ret);
            return Ret;
        }

        //------------------------------------------------------------------------
        private bool JoinNewPlayer(HTTP_AccountInfo InPlayerAccountInfo, LobbyTeamPlayerUISlot InSlot = null)
        {
            if (null == InPlayerAccountInfo)
            {
                BSLog.GeneralError("[BuildTeam] Incorrect new player account info!");
                return false;
            }

            // Rejects a player who already has a slot, or a given target slot that is taken.
            // During CmdPrepare, this is what makes repeated notifications skip members already
            // shown.
            if (m_dictAccountIdToSlot.ContainsKey(InPlayerAccountInfo.account_id) || (InSlot && InSlot.IsBoundWithPlayer()))
            {
                return false;
            }

            if (null == InSlot)
            {
                // Without a given slot, the first unbound slot in view order is used. With slots 0
                // and 1 taken, the player lands in slot 2.
                InSlot = m_listPlayerSlot.Find(x => !x.IsBoundWithPlayer());
                if (null == InSlot)
                {
                    BSLog.GeneralError("[BuildTeam] Failed to find empty slot!");
                    return false;
                }
            }

            // Registers the lookup before binding. The last argument marks whether the slot shows
            // this client's own account.
            m_dictAccountIdToSlot.Add(InPlayerAccountInfo.account_id, InSlot);

            return InSlot.BindingData(InPlayerAccountInfo, true, (LobbyManager.instance.GetAccountId() == InPlayerAccountInfo.account_id));
        }

        //------------------------------------------------------------------------
        private void OnKickOffPlayer(LobbyTeamPlayerUISlot InPlayerSlot)
        {
            // Only a bound slot can be kicked, and the request is sent only after the user
            // confirms.
            if (InPlayerSlot && InPlayerSlot.IsBoundWithPlayer())
            {
                DialogManager.ShowUIDialogConfirm(
                    delegate(EUIDialogResult InResult)
                    {
                        if (InResult == EUIDialogResult.UIDialogResult_YES)
                        {
                            m_tcpPrepareMatchReq.cmd = (int)ELobbyTeamSubCmd.CmdKickoff;
                            m_tcpPrepareMatchReq.aid = LobbyManager.instance.GetAccountId();

                            // Sends the current member list, with the target id as decimal text in
                            // infos. CmdKickoff in OnPrepareMatchNotify parses that text back with
                            // UInt64.TryParse.
                            m_tcpPrepareMatchReq.allaids = GetReadyPlayerAccountList().ToArray();

                            m_tcpPrepareMatchReq.infos = InPlayerSlot.GetAccountId().ToString();
                            m_tcpPrepareMatchReq.groupid = LobbyManager.instance.GetTeamGroupId();

                            LobbyManager.SendTcpRequest(ELobbyProtoCommand.ProtoGroupPrepareMatch, m_tcpPrepareMatchReq);
                        }
                    },
                    TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_KICK_OFF_CONFIRM_DESC", InPlayerSlot.PlayerAccountInfo.nickname));
            }
        }

        //------------------------------------------------------------------------
        private List<ulong> GetReadyPlayerAccountList()
        {
            // 0. Ready player list (with player info)
            return m_listPlayerSlot.Where(x => x.IsBoundWithPlayer()).Select(x => x.PlayerAccountInfo.account_id).ToList();
        }

        //------------------------------------------------------------------------
        private void OnInvitationNotify(params object[] InParams)
        {
            // The message is expected as the first parameter. A missing parameter or one of
            // another type is ignored.
            TCP_TeamInviteReqRes tcpTeamInviteReqRes = (InParams.Length > 0) ? (InParams[0] as TCP_TeamInviteReqRes) : null;
            if (null == tcpTeamInviteReqRes)
            {
                return;
            }

            switch ((ELobbyTeamSubCmd)tcpTeamInviteReqRes.cmd)
            {
                case ELobbyTeamSubCmd.CmdInit:
                    {
                        // Stores the server-assigned group id, which unblocks invites. The leader
                        // then puts itself into the first free slot, which is slot 0 after
                        // ClearAllSlotBinding.
                        LobbyManager.instance.SetTeamGroupId(tcpTeamInviteReqRes.groupid);

                        if (m_bIsTeamLeader)
                        {
                            JoinNewPlayer(LobbyManager.instance.GetAccountInfo());
                        }
                    }
                    break;
                case ELobbyTeamSubCmd.CmdAccept:
                    {
                        m_tcpPrepareMatchReq.cmd = 7;// CmdAccept1 (INVITE) - CmdAccept (PrepareMatchReq)
                        m_tcpPrepareMatchReq.aid = LobbyManager.instance.GetAccountId();
                        m_tcpPrepareMatchReq.infos = string.Empty;

                        // Lists the bound members in slot order and appends the invitee last. With
                        // 100 and 200 bound and 300 accepting, allaids is [100, 200, 300], leader
                        // first.
                        var listPlayerAccountId = GetReadyPlayerAccountList();
                        listPlayerAccountId.Add(tcpTeamInviteReqRes.ivaid);

                        m_tcpPrepareMatchReq.groupid = LobbyManager.instance.GetTeamGroupId();
                        m_tcpPrepareMatchReq.allaids = listPlayerAccountId.ToArray();

                        LobbyManager.SendTcpRequest(ELobbyProtoCommand.ProtoGroupPrepareMatch, m_tcpPrepareMatchReq);
                    }
                    break;
                case ELobbyTeamSubCmd.CmdRefuse:
                    {
                        // Refusal, offline and already-in-group replies only show a dialog. An
                        // empty name is used when no account info came with the message.
                        DialogManager.ShowUIDialogInfo(null, TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_TEAM_INVITE_REFUSE_DLG_MESSAGE", tcpTeamInviteReqRes.ainfo != null ? tcpTeamInviteReqRes.ainfo.nickname : string.Empty));
                    }
                    break;
                case ELobbyTeamSubCmd.CmdOffline:
                    {
                        DialogManager.ShowUIDialogInfo(null, TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_TEAM_INVITE_OFFLINE_DLG_MESSAGE", tcpTeamInviteReqRes.ainfo != null ? tcpTeamInviteReqRes.ainfo.nickname : string.Empty));
                    }
                    break;
                case ELobbyTeamSubCmd.CmdInGroup:
                    {
                        DialogManager.ShowUIDialogInfo(null, TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_TEAM_INVITE_IN_OTHER_TEAM_DLG_MESSAGE", tcpTeamInviteReqRes.ainfo != null ? tcpTeamInviteReqRes.ainfo.nickname : string.Empty));
                    }
                    break;
            }
        }

        //------------------------------------------------------------------------
        private void OnPrepareMatchNotify(params object[] InParams)
        {
            TCP_TeamPrepareMatchReqRes tcpPrepareMatchReqRes = (InParams.Length > 0) ? (InParams[0] as TCP_TeamPrepareMatchReqRes) : null;
            if (null == tcpPrepareMatchReqRes)
            {
                return;
            }

            // 0. 备战队长
            UInt64 uTeamLeaderAccountId = tcpPrepareMatchReqRes.allaids[0];

            // 1. 备战者
            UInt64 uPlayerAccountId = LobbyManager.instance.GetAccountId();

            // allaids[0] is taken as the leader for every sub-command below.
            switch ((ELobbyTeamSubCmd)tcpPrepareMatchReqRes.cmd)
            {
                case ELobbyTeamSubCmd.CmdPrepare:
                    {
                        // 0. 检查备战人（账户InfoS）
                        HTTP_AccountInfo[] arrAccountInfoOnline = (tcpPrepareMatchReqRes.infos != string.Empty) ? LitJson.JsonMapper.ToObject<HTTP_AccountInfo[]>(tcpPrepareMatchReqRes.infos) : null;
                        // infos must be a JSON array of account infos matching allaids in count. A
                        // missing array or a count mismatch drops the whole message.
                        if (null == arrAccountInfoOnline || arrAccountInfoOnline.Length != tcpPrepareMatchReqRes.allaids.Length)
                        {
                            BSLog.GeneralError("[BuildTeam] Missing account info in prepare match message!");
                            return;
                        }

                        // 1. Ensure team leader is here
                        var slotTeamLeader = GetPlayerSlot(uTeamLeaderAccountId);
                        // If the leader has no slot yet, as on a member's first notification, it
                        // is forced into the first slot so that later joins fill the others.
                        if (null == slotTeamLeader)
                        {
                            var slotFirst = m_listPlayerSlot.First();
                            if (!JoinNewPlayer(arrAccountInfoOnline[0], slotFirst))
                            {
                                BSLog.GeneralError("[BuildTeam] Failed to bind team leader slot!");
                                return;
                            }
                        }

                        // 1.1 Cache group id if needed
                        if (!m_bIsTeamLeader)
                        {
                            // Members get the group id only from this message. The leader already
                            // has it from CmdInit.
                            LobbyManager.instance.SetTeamGroupId(tcpPrepareMatchReqRes.groupid);
                        }

                        // 2. 看看有谁离开了
                        foreach (var slotPlayer in m_listPlayerSlot.Skip(1))
                        {
                            // Slot 0 is skipped, so the leader is never removed here. A member is
                            // cleared with animation when its id is absent from allaids. For
                            // example, slots 100, 200 and 300 with allaids [100, 300, 400] clear
                            // 200.
                            if (slotPlayer.IsBoundWithPlayer() && !tcpPrepareMatchReqRes.allaids.Contains(slotPlayer.GetAccountId()))
                            {
                                ClearSlotBinding(slotPlayer);
                            }
                        }

                        // 3. Join Player
                        foreach (var accountInfo in arrAccountInfoOnline.Skip(1) )// 1: player
                        {
                            // Entry 0 is the leader, handled above. JoinNewPlayer refuses members
                            // who are already bound, so only new players such as 400 in the
                            // example above take free slots.
                            JoinNewPlayer(accountInfo);
                        }
                    }
                    break;
                case ELobbyTeamSubCmd.CmdKickoff:
                    {
                        UInt64 uBeKickedOffAccountId = 0;
                        // infos holds the kicked account as decimal text, as OnKickOffPlayer
                        // writes it. Text that cannot be parsed drops the message.
                        if (!UInt64.TryParse(tcpPrepareMatchReqRes.infos, out uBeKickedOffAccountId))
                        {
                            BSLog.GeneralError("[BuildTeam] 'CmdKickoff' message is incorrect!");
                            return;
                        }

                        // 1. 我被踢了
                        if (uBeKickedOffAccountId == uPlayerAccountId)
                        {
                            // The kicked client goes back only after the dialog is closed.
                            DialogManager.ShowUIDialogInfo(
                                delegate(EUIDialogResult InResult)
                                {
                                    LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_GOBACK);
                                }, 
                                TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_PLAYER_KICKED_OFF_DESC"));
                        }

                        // 2. 有人被踢了
                        else
                        {
                            // Another member's kick only clears that member's slot. An unknown id
                            // is logged and the message is dropped.
                            var slotPlayer = GetPlayerSlot(uBeKickedOffAccountId);
                            if (slotPlayer == null)
                            {
                                BSLog.GeneralError("[BuildTeam] 'CmdKickoff' message, invalid account id for kicking-off!");
                                return;
                            }

                            ClearSlotBinding(slotPlayer);
                        }
                    }
                    break;
                case ELobbyTeamSubCmd.CmdReady:
                    {
                        // 队长备战成功，返回父界面，开始备战了
                        if (uPlayerAccountId != uTeamLeaderAccountId)
                        {
                            // Only members act here, because the leader already saved the team and
                            // continued in OnReady right after sending CmdReady. A member saves
                            // the bound slots and continues with the same set of infos.
                            var arrPlayerAccountInfo = SaveTeamAccountInfo();
                            if (null == arrPlayerAccountInfo)
                            {
                                BSLog.GeneralError("[BuildTeam] Failed to save team account infos!");
                                break;
                            }

                            LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_CONTINUE, m_bIsTeamLeader, m_listPlayerSlot.Where(x => x.IsBoundWithPlayer()).Select(x => x.PlayerAccountInfo).ToArray());
                        }
                    }
                    break;
                case ELobbyTeamSubCmd.CmdCancelReady:
                    {
                        BSLog.GeneralWarning("[BuildTeam] 'CmdCancelReady' message is unhandled!");
                    }
                    break;
                // CmdChooseHero is accepted and ignored on this screen.
                case ELobbyTeamSubCmd.CmdChooseHero:
                    {
                    }
                    break;
                case ELobbyTeamSubCmd.CmdLeave:
                    {
                        // 1. 队长离开了，散队
                        if (tcpPrepareMatchReqRes.aid == uTeamLeaderAccountId)
                        {
                            // When the leader leaves, members see a dismissal dialog and go back
                            // after closing it. The leader's own client does nothing here.
                            if (tcpPrepareMatchReqRes.aid != uPlayerAccountId)
                            {
                                BSLog.GeneralLogWithFlush("[BuildTeam] Team leader is leaving, building team is aborted!");

                                DialogManager.ShowUIDialogInfo(
                                    delegate(EUIDialogResult InResult)
                                    {
                                        LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_GOBACK);
                                    },
                                    TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_TEAM_DISMISSED_BY_LEADER_DESC"));
                            }
                        }

                        // 2. 组员离开了
                        else
                        {
                            // A leaving member only frees its slot. Unknown ids are logged and the
                            // message is dropped.
                            var slotPlayer = GetPlayerSlot(tcpPrepareMatchReqRes.aid);
                            if (slotPlayer == null)
                            {
                                BSLog.GeneralError("[BuildTeam] 'CmdLeave' message, invalid account id!");
                                return;
                            }

                            ClearSlotBinding(slotPlayer);
                        }
                    }
                    break;
            }
        }

        //------------------------------------------------------------------------
        private void OnGoBack()
        {
            // More than one entry means at least two players are bound, so leaving asks for
            // confirmation first. With one or no entries the client leaves at once.
            if (m_dictAccountIdToSlot.Count > 1)
            {
                DialogManager.ShowUIDialogConfirm(
                    delegate(EUIDialogResult InResult)
                    {
                        if (InResult == EUIDialogResult.UIDialogResult_YES)
                        {
                            // On both paths the leave request is dispatched before going back.
                            LobbyManager.DispatchEvent(EventID.UI_TEAM_REQUEST_LEAVE_TEAM);
                            LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_GOBACK);
                        }
                    },
                    TsiU.TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_BUILDTEAM_LEAVE_CONFIRM_DESC"));
            }
            else
            {
                LobbyManager.DispatchEvent(EventID.UI_TEAM_REQUEST_LEAVE_TEAM);
                LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_GOBACK);
            }
        }

        //------------------------------------------------------------------------
        private HTTP_AccountInfo[] SaveTeamAccountInfo()
        {
            // Collects the bound slots in view order. An empty team yields null so that callers
            // can stop.
            var arrAccountInfo = m_listPlayerSlot.Where(x => x.IsBoundWithPlayer()).Select(x => x.PlayerAccountInfo).ToArray();
            if (arrAccountInfo.Length == 0)
            {
                return null;
            }

            // Hands the saved array to LobbyManager before it is returned.
            LobbyManager.instance.SetTeamAccountInfo(arrAccountInfo);

            return arrAccountInfo;
        }

        //------------------------------------------------------------------------
        private void OnReady()
        {
            // Ready is refused only when no slot is bound.
            var arrPlayerAccountInfo = SaveTeamAccountInfo();
            if (null == arrPlayerAccountInfo)
            {
                BSLog.GeneralError("[BuildTeam] Failed to save team account infos!");
                return;
            }

            m_tcpPrepareMatchReq.cmd = (int)ELobbyTeamSubCmd.CmdReady;
            m_tcpPrepareMatchReq.aid = LobbyManager.instance.GetAccountId();
            m_tcpPrepareMatchReq.infos = string.Empty;
            m_tcpPrepareMatchReq.groupid = LobbyManager.instance.GetTeamGroupId();
            // allaids comes from bound slots in view order, so the leader in slot 0 is first. This
            // matches how receivers read allaids[0] as the leader.
            m_tcpPrepareMatchReq.allaids = GetReadyPlayerAccountList().ToArray();

            LobbyManager.SendTcpRequest(ELobbyProtoCommand.ProtoGroupPrepareMatch, m_tcpPrepareMatchReq);

            // Whether send 'CmdReady' to server or not, go to next build team stage now!!!
            LobbyManager.DispatchEvent(EventID.UI_LOBBY_BUILD_TEAM_CONTINUE, m_bIsTeamLeader, arrPlayerAccountInfo);
        }
    }
}
