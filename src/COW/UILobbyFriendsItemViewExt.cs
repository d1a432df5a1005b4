/*
 * Friend list item view that carries one account's data and wires its buttons. The list view
 * assigns FriendAccountInfo and then calls Setup each time it binds a result. Setup stores the
 * handler, sets the presence text, toggles buttons and labels by list type, dims offline portraits
 * in gamer lists and attaches click handlers to the visible buttons. Each click handler forwards
 * an action type and this item to the handler and disables the clicked buttons. Setup re-enables
 * them when the view is reused for a later result.
 */
using System;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    public class UILobbyFriendsItemViewExt : UILobbyFriendsItemView
    {
        /// <summary>
        /// Set by the list view before Setup. Setup reads its presence for Gamer and
        /// GamerForBuildingTeam lists, so it must not be null there.
        /// </summary>
        public HTTP_FriendBasicAccountInfo FriendAccountInfo;
        /// <summary>
        /// Set only in the list view's distinct mode, where it marks accounts absent from the
        /// previous result so that only they animate.
        /// </summary>
        public bool IsNewItem;
        
        /// <summary>
        /// Handler stored by Setup; the click handlers do nothing while it is null.
        /// </summary>
        private UILobbyFriendListItemHandler m_itemHandler;

        #region Factory method

        public UILobbyFriendsItemViewExt()
        {

        }

        #endregion

        #region implamentation for interface

        /// <summary>
        /// Returns 0 when no account info is bound; GetAccountName returns an empty string in that
        /// case.
        /// </summary>
        public ulong GetAccountId()
        {
            return FriendAccountInfo != null ? FriendAccountInfo.account_id : 0;
        }

        public string GetAccountName()
        {
            return FriendAccountInfo != null ? FriendAccountInfo.nickname : String.Empty;
        }

        /// <summary>
        /// Only the ONLINE presence maps to the online text. Any other value, including one outside
        /// the enum, shows offline. With no account info, the status label keeps its previous text.
        /// </summary>
        public void OnLocalize()
        {
            if (FriendAccountInfo == null)
            {
                return;
            }
            
            String DescKey = "";
            message.EPresence.AccountPresence Presence = (message.EPresence.AccountPresence) FriendAccountInfo.presence;
            switch (Presence)
            {
                case message.EPresence.AccountPresence.AccountPresence_ONLINE:
                    DescKey = "TXT_LOBBY_FRIEND_STATUS_ONLINE";
                    break;
                default:
                    DescKey = "TXT_LOBBY_FRIEND_STATUS_OFFLINE";
                    break;
            }
            
            LabeStatus.text = LocManager.instance.DoLoc(DescKey);
        }

        #endregion

        /// <summary>
        /// Must run after FriendAccountInfo is assigned. Each listed list type sets the visibility
        /// of all five buttons and both labels it manages. An unlisted type, such as None, leaves
        /// them as the previous Setup left them.
        /// </summary>
        public void Setup(uint InFriendListType, UILobbyFriendListItemHandler InItemHandler)
        {
            m_itemHandler = InItemHandler;
            
            //localization
            OnLocalize();

            // Stays false for Facebook, FriendRequest and SearchResult, so those lists always show
            // full-alpha portraits.
            bool bIsFriendListType = false;
            
            switch ((LobbyManager.EFriendListType)InFriendListType)
            {
                case LobbyManager.EFriendListType.Facebook:
                    this.BtnDelete.SetVisible(true);
                    LabeStatus.SetVisible(true);
                    LabelPlatformName.SetVisible(true);
                    BtnInvite.SetVisible(false);
                    BtnAdd.SetVisible(false);
                    BtnAccept.SetVisible(false);
                    BtnDecline.SetVisible(false);
                    break;
                case LobbyManager.EFriendListType.Gamer:
                    bIsFriendListType = true;
                    this.BtnDelete.SetVisible(true);
                    LabeStatus.SetVisible(true);
                    LabelPlatformName.SetVisible(false);
                    BtnInvite.SetVisible(false);
                    BtnAdd.SetVisible(false);
                    BtnAccept.SetVisible(false);
                    BtnDecline.SetVisible(false);
                    break;
                case LobbyManager.EFriendListType.GamerForBuildingTeam:
                    bIsFriendListType = true;
                    //Use platform Label to show nickName
                    LabelPlatformName.SetVisible(true);
                    BtnInvite.SetVisible(true);
                    BtnDelete.SetVisible(false);
                    LabeStatus.SetVisible(false);
                    BtnAdd.SetVisible(false);
                    BtnAccept.SetVisible(false);
                    BtnDecline.SetVisible(false);
                    break;
                case LobbyManager.EFriendListType.FriendRequest:
                    bIsFriendListType = false;
                    this.BtnAccept.SetVisible(true);
                    this.BtnDecline.SetVisible(true);
                    BtnInvite.SetVisible(false);
                    LabelPlatformName.SetVisible(false);
                    BtnDelete.SetVisible(false);
                    LabeStatus.SetVisible(false);
                    BtnAdd.SetVisible(false);
                    break;
                case LobbyManager.EFriendListType.SearchResult:
                    this.BtnAdd.SetVisible(true);
                    BtnInvite.SetVisible(false);
                    LabelPlatformName.SetVisible(false);
                    this.BtnAccept.SetVisible(false);
                    this.BtnDecline.SetVisible(false);
                    BtnDelete.SetVisible(false);
                    LabeStatus.SetVisible(false);
                    break;
            }
            
            // show offline friend as grey
            if (bIsFriendListType)
            {
                // Gamer lists dim offline friends: any presence other than ONLINE drops the
                // portrait image to 0.4 alpha.
                if (FriendAccountInfo.presence == (long)message.EPresence.AccountPresence.AccountPresence_ONLINE)
                {
                    this.SpritePortraitImg.alpha = 1;
                }
                else
                {
                    this.SpritePortraitImg.alpha = 0.4f;
                }    
            }
            else
            {
                this.SpritePortraitImg.alpha = 1;
            }
            

            // Buttons are re-enabled here because the click handlers disable them and item views
            // are reused across results. Handlers are attached only to the buttons shown for this
            // list type.
            if (BtnInvite.IsVisible())
            {
                BtnInvite.enabled = true;
                EventDelegate.Add(this.BtnInvite.onClick, OnInviteClick);
            }
            
            if (BtnAdd.IsVisible())
            {
                BtnAdd.enabled = true;
                EventDelegate.Add(this.BtnAdd.onClick, OnAddClick);
            }

            if (BtnDelete.IsVisible())
            {
                BtnDelete.enabled = true;
                EventDelegate.Add(this.BtnDelete.onClick, OnDeleteClick);
            }
            
            if (BtnAccept.IsVisible())
            {
                BtnAccept.enabled = true;
                EventDelegate.Add(this.BtnAccept.onClick, OnAcceptClick);
            }
            
            if (BtnDecline.gameObject.activeSelf)
            {
                BtnDecline.enabled = true;
                EventDelegate.Add(this.BtnDecline.onClick, OnDeclineClick);
            }
            
        }

        /// <summary>
        /// Invite leaves its button enabled, so it can be clicked again.
        /// </summary>
        private void OnInviteClick()
        {
            if (m_itemHandler != null)
            {
                m_itemHandler.OnFriendItemAction(EFrientItemAction.Invite, this);
            }
        }
        /// <summary>
        /// Only the add button is disabled. OnFriendItemActionDone in the list view later fades
        /// that button out.
        /// </summary>
        private void OnAddClick()
        {
            if (m_itemHandler != null)
            {
                m_itemHandler.OnFriendItemAction(EFrientItemAction.Add, this);
                
                //avoid mutiple click
                BtnAdd.enabled = false;
            }
        }

        private void OnDeleteClick()
        {
            if (m_itemHandler != null)
            {
                m_itemHandler.OnFriendItemAction(EFrientItemAction.Delete, this);
                
                //avoid mutiple click
                BtnDelete.enabled = false;
            }
        }

        /// <summary>
        /// Accept and Decline answer the same request, so either click disables both buttons.
        /// </summary>
        private void OnAcceptClick()
        {
            if (m_itemHandler != null)
            {
                m_itemHandler.OnFriendItemAction(EFrientItemAction.Accept, this);
                
                //avoid mutiple click
                BtnAccept.enabled = false;
                BtnDecline.enabled = false;
            }
        }
        
        private void OnDeclineClick()
        {
            if (m_itemHandler != null)
            {
                m_itemHandler.OnFriendItemAction(EFrientItemAction.Decline, this);
                
                //avoid mutiple click
                BtnAccept.enabled = false;
                BtnDecline.enabled = false;
            }
        }
    }
}
