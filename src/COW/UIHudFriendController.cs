/*
 * Drives the friend panel, where three tabs share one grid of pooled rows: friends, pending
 * requests, and search with recommendations. Switching tabs asks the friend model to fetch data;
 * the search tab instead builds a list from ranking recommendations. The model later reports
 * changes through OnDataChanged, which redraws the grid only for the tab on screen.
 * RefreshFriendList reuses FriendListEntry rows, rebinds each to an account, sets which action
 * buttons it shows and auto-selects the first row. The selected row decides whose server
 * OnVisitFriend connects to, and row buttons send add, remove, accept and reject requests for the
 * local player.
 */
using System.Collections.Generic;
using COW;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Wraps one grid row created from the list-item prefab. The controller keeps these rows in a
    /// pool and rebinds them to new accounts on each refresh.
    /// </summary>
    class FriendListEntry : HudFriendListItemView
    {
        public enum EntryType
        {
            LIST_ITEM,
            SEARCH_RESULT_ITEM,
            PENDING_LIST_ITEM,
            RECOMMEND
        }

        /// <summary>
        /// Read by refreshData to hide the add button for accounts that are already friends.
        /// </summary>
        public UIModelFriend mFriendModel;

        public FriendListEntry.EntryType itemType;

        public message.AccountInfo accountDat;

        public GameObject itemGO;

        public string itemName = string.Empty;



        /// <summary>
        /// Passes itemGO's transform to the inherited Init before any widget is touched, so itemGO
        /// must be set first. accountDat is still null at this point, so the first refreshData
        /// shows no buttons.
        /// </summary>
        public void SetupItem(UIGrid InGrid)
        {
            this.Init(null, this.itemGO.transform);
            this.BgSelected.enabled = false;
            this.refreshData(FriendListEntry.EntryType.LIST_ITEM);
            this.OnPrivateInit();
        }

        private void DisableButton(UIButton btn)
        {
            btn.gameObject.SetActive(false);
        }

        private void EnableButton(UIButton btn)
        {
            btn.gameObject.SetActive(true);
        }

        /// <summary>
        /// All four action buttons are hidden first, then only those for the given type are shown.
        /// A friend other than the local player gets remove; a search or recommendation that is not
        /// already a friend gets add; a pending request gets accept and reject. Search and
        /// recommendation rows need accountDat and mFriendModel set.
        /// </summary>
        public void refreshData(FriendListEntry.EntryType entryType)
        {
            this.LabelName.text = this.itemName;
            this.DisableButton(this.AddFriendButton);
            this.DisableButton(this.RemoveButton);
            this.DisableButton(this.AcceptButton);
            this.DisableButton(this.RejectButton);

            if (entryType == FriendListEntry.EntryType.LIST_ITEM && this.accountDat != null && this.accountDat.account_id != GameFacade.LocalPlayerUserID)
            {
                this.EnableButton(this.RemoveButton);
            }
            else if (entryType == FriendListEntry.EntryType.SEARCH_RESULT_ITEM || entryType == FriendListEntry.EntryType.RECOMMEND)
            {
                if (!this.mFriendModel.IsFriend(this.accountDat.account_id))
                {
                    this.EnableButton(this.AddFriendButton);
                }
            }
            else if (entryType == FriendListEntry.EntryType.PENDING_LIST_ITEM)
            {
                this.EnableButton(this.AcceptButton);
                this.EnableButton(this.RejectButton);
            }
        }



        /// <summary>
        /// Popularity is shown in the farm-level label.
        /// </summary>
        public void setPopularity(int pop)
        {
            this.farmLevelLabel.text = pop.ToString();
        }

        /// <summary>
        /// True shows the male head and hides the female one; the controller passes true for gender
        /// 0.
        /// </summary>
        public void setGender(bool isMale)
        {
            fakeHeadM.gameObject.SetActive(isMale);
            fakeHeadF.gameObject.SetActive(!isMale);
        }

        public void setSelected(bool toggle)
        {
            if (toggle)
            {
                this.BgSelected.enabled = true;
            }
            else
            {
                this.BgSelected.enabled = false;
            }
        }

        private void OnPrivateInit()
        {
            AddFriendButton.onClick.Add(new EventDelegate(this.OnAddFriend));
            RemoveButton.onClick.Add(new EventDelegate(this.OnRemoveFriend));
            AcceptButton.onClick.Add(new EventDelegate(this.OnAcceptFriendRequest));
            RejectButton.onClick.Add(new EventDelegate(this.OnRejectFriendRequest));
        }

        /// <summary>
        /// Add, accept and reject send their request at once, with the local player's ID as the
        /// first argument.
        /// </summary>
        private void OnAddFriend()
        {
            UnityEngine.Debug.Log("OnAddFriend clicked. add " + this.accountDat.account_id);
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestAddFriend(GameFacade.LocalPlayerUserID, this.accountDat.account_id);
        }

        /// <summary>
        /// The removal request is sent only after the player confirms a dialog that names the
        /// friend's nickname.
        /// </summary>
        private void OnRemoveFriend()
        {
            DialogManager.ShowUIDialogConfirm(delegate (EUIDialogResult result)
            {
                if (result == EUIDialogResult.UIDialogResult_YES)
                {
                    UnityEngine.Debug.Log("OnRemoveFriend clicked. remove " + this.accountDat.account_id);
                    SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestRemoveFriend(GameFacade.LocalPlayerUserID, this.accountDat.account_id, true);
                }
            }, TSingleton<LocManager>.instance.DoLoc("TXT_LOBBY_FRIEND_DELCONFIRM_DLG_MSG", new object[]
            {
                this.accountDat.nickname
            }));
        }

        private void OnAcceptFriendRequest()
        {
            UnityEngine.Debug.Log("OnAcceptFriendRequest clicked. accept " + this.accountDat.account_id);
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestAcceptFriend(GameFacade.LocalPlayerUserID, this.accountDat.account_id);
        }

        private void OnRejectFriendRequest()
        {
            UnityEngine.Debug.Log("OnRejectFriendRequest clicked. reject " + this.accountDat.account_id);
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestRejectFriendRequest(GameFacade.LocalPlayerUserID, this.accountDat.account_id);
        }
    }

    /// <summary>
    /// Observes the friend model: OnUIInit registers it and OnUIDestory unregisters it, so change
    /// notifications stop once the panel is destroyed.
    /// </summary>
    public class UIHudFriendController : UIBaseController, IUIModelDataChangeObserver
    {
        private HudFriendView m_View;

        private UIModelFriend m_model;

        protected UnityEngine.GameObject m_ItemPrefabRes;

        /// <summary>
        /// Row pool shared by all tabs. It only grows, and rows beyond the current data are hidden
        /// rather than destroyed.
        /// </summary>
        private List<FriendListEntry> m_friendGridList = new List<FriendListEntry>();

        private message.AccountInfo[] m_friends;

        private message.AccountInfo[] m_searchResult;

        private message.AccountInfo[] m_pendingRequest;

        /// <summary>
        /// The row whose account OnVisitFriend uses; OnFriendListEntryClick keeps only this row's
        /// selected background on.
        /// </summary>
        private FriendListEntry currentSelected;

        private UIGrid _currentListGrid;

        private UIScrollView _currentScrollView;

        public UIHudFriendController()
        {
        }

        public static SolneZa.ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDFRIEND;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            this.m_View = base.CreateView<HudFriendView>();
            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(this.m_View.dataListView);
            // The row prefab is loaded once and cloned for every new pooled row.
            this.m_ItemPrefabRes = (TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDFRIEND_LISTITEM, false, null) as UnityEngine.GameObject);
            this.m_View.startSearchBtn.onClick.Add(new EventDelegate(this.OnStartSearchUser));
            this.m_View.closeButton.onClick.Add(new EventDelegate(this.OnCloseClicked));
            this.m_View.visitFriendButton.onClick.Add(new EventDelegate(this.OnVisitFriend));
            this.m_View.BtnVisitMarket.onClick.Add(new EventDelegate(this.OnVisitMarketClick));

            this._currentListGrid = m_View.dataListGrid;
            this._currentScrollView = this.m_View.dataListView;

            this.m_model = SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>();

            this.m_model.RegisterDataChangedNotification(this);

        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // Tab handling is set up on every open, and ChangeGroup then loads the data for the
            // selected tab.
            this.m_View.toggleBtnGroup.Init();
            EventDelegate.Add(this.m_View.toggleBtnGroup.OnSelectionChange, new EventDelegate.Callback(this.OnToggleBtnChange));
            ChangeGroup(0);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
            this.m_friendGridList.Clear();
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().UnRegisterDataChangedNotification(this);
        }

        private void OnVisitMarketClick()
        {
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().SwitchToMarketGame();
        }

        public uint GetInterestedPropID(UIBaseModel model)
        {
            if (model.GetModelType() == (uint)UIModelId.Friend)
            {
                // Interest mask for the friend model: the friend-list, request and search-result
                // bits tested in OnDataChanged.
                return UIModelFriend.PropID_FriendListUpdate | UIModelFriend.PropID_FriendRequestListUpdate | UIModelFriend.PropID_SearchResultListUpdate;
            }
            
            // Zero means no interest in changes from any other model.
            return 0;
        }

        public void OnDataChanged(UIBaseModel model, uint propID, params object[] param)
        {
            var modelType = model.GetModelType();
            if (modelType == (uint)UIModelId.Friend)
            {

                UIModelFriend uiModelFriend = (UIModelFriend)model;

                // Each set bit redraws the whole shared grid, but only when it belongs to the
                // tab that is currently selected.
                int tab = this.m_View.toggleBtnGroup.getSelectedIdx();
                // Tab indices are 0 for friends, 1 for requests and 2 for search. E.g. a propID
                // with both the friend-list and request bits while tab 1 is shown redraws only the
                // request list.
                if ((propID & UIModelFriend.PropID_FriendListUpdate) > 0U && tab == 0)
                {
                    RefreshFriendList(uiModelFriend.FriendList, FriendListEntry.EntryType.LIST_ITEM);
                }
                if ((propID & UIModelFriend.PropID_FriendRequestListUpdate) > 0U && tab == 1)
                {
                    RefreshFriendList(uiModelFriend.FriendRequestList, FriendListEntry.EntryType.PENDING_LIST_ITEM);
                }
                if ((propID & UIModelFriend.PropID_SearchResultListUpdate) > 0U && tab == 2)
                {
                    RefreshFriendList(uiModelFriend.SearchResultList, FriendListEntry.EntryType.SEARCH_RESULT_ITEM);
                }
            }
        }

        private void FindCandidates()
        {
            string filter = this.m_View.SearchFriendInput.value;
            // Searches need at least three characters: "abc" sends a request, while "ab" does
            // nothing and gives no feedback.
            if (filter.Length > 2)
            {
                SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestFindFriends(filter);
            }
        }

        private void ListFriends()
        {
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestFriends();
        }

        private void ListPendingRequests()
        {
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().RequestFriendPendingRequests();
        }

        private void ListRecommendUser()
        {
            // Recommendations come from the ranking model's cached data rather than from a
            // request. When there are none, the grid keeps whatever it showed before.
            var recommends = SingletonModule<UIModelManager>.instance.GetModel<UIModelRanking>().Recommends;
            if (recommends == null || recommends.accounts == null)
            {
                return;
            }
            List<message.AccountInfo> datas = new List<message.AccountInfo>();
            foreach (var item in recommends.accounts)
            {
                // Accounts already in the friend list are left out.
                if (!this.m_model.IsFriend(item.account_id))
                {
                    datas.Add(item);
                }
            }
            this.RefreshFriendList(datas, FriendListEntry.EntryType.RECOMMEND);
            // The search tab's branch in ChangeGroup does not activate listGroup, so it is turned
            // on here.
            m_View.dataListGrid.enabled = true;
            m_View.listGroup.SetActive(true);
        }

        private void RefreshFriendList(List<message.AccountInfo> data, FriendListEntry.EntryType entryType)
        {


            if (null == data)
            {
                return;
            }

            int numDat = data.Count;
            // Number of rows to add, which is zero or negative when the pool is big enough. E.g. 2
            // pooled rows and 5 accounts create 3 rows; 5 pooled rows and 3 accounts create none,
            // and rows 3 and 4 are hidden below.
            int amount = numDat - this.m_friendGridList.Count;
            for (int i = 0; i < amount; i++)
            {
                FriendListEntry newItem = new FriendListEntry();
                newItem.mFriendModel = this.m_model;
                newItem.itemGO = NGUITools.AddChild(this._currentListGrid.gameObject, this.m_ItemPrefabRes);
                newItem.SetupItem(this._currentListGrid);

                // NGUI resolves the handler by method name through reflection, so renaming
                // OnFriendListEntryClick silently breaks row clicks. The parameter binds this row
                // to the call.
                EventDelegate btnClick = new EventDelegate(this, "OnFriendListEntryClick");
                btnClick.parameters[0] = new EventDelegate.Parameter(newItem);
                newItem.itemGO.GetComponentInChildren<UIButton>().onClick.Add(btnClick);
                this.m_friendGridList.Add(newItem);
            }

            for (int i = 0; i < this.m_friendGridList.Count; ++i)
            {
                if (i >= numDat)
                {
                    this.m_friendGridList[i].itemGO.SetActive(false);
                }
                else
                {
                    message.AccountInfo accountInfo = data[i];
                    FriendListEntry entry = this.m_friendGridList[i];

                    if (!entry.itemGO.activeSelf)
                    {
                        entry.itemGO.SetActive(true);
                    }

                    entry.itemName = accountInfo.nickname;
                    entry.accountDat = accountInfo;
                    entry.setGender(accountInfo.gender == 0U);
                    entry.setPopularity((int)accountInfo.popularity);
                    // Runs after accountDat is set, because the button choice reads that account.
                    entry.refreshData(entryType);
                }
            }
            // The grid lays rows out two per line before the scroll view repositions it.
            this._currentListGrid.maxPerLine = 2;
            this._currentScrollView.RepositionGrid(_currentListGrid);

            // The first row is auto-selected except for recommendations. When data is empty the
            // selection is cleared instead.
            if (numDat > 0 && entryType != FriendListEntry.EntryType.RECOMMEND)
            {
                // Goes through the click handler, so the previous row is deselected and
                // friendListGroup is updated.
                OnFriendListEntryClick(this.m_friendGridList[0]);
            }
            else if (numDat == 0 && this.currentSelected != null)
            {
                this.currentSelected.setSelected(false);
                this.currentSelected = null;
            }
        }

        private void OnStartSearchUser()
        {
            UnityEngine.Debug.Log("OnFindFriend clicked. text is " + this.m_View.SearchFriendInput.value);
            this.FindCandidates();
        }

        private void OnToggleBtnChange()
        {
            this.ChangeGroup(m_View.toggleBtnGroup.getSelectedIdx());
        }

        private void ChangeGroup(int selectIdx)
        {
            // The branch is taken from the toggle group's selected index, read again here. Each
            // case shows its groups and starts that tab's data load.
            switch (this.m_View.toggleBtnGroup.getSelectedIdx())
            {
                case 0:
                    this.m_View.friendListGroup.SetActive(true);
                    this.m_View.friendRequestGroup.SetActive(false);
                    this.m_View.listGroup.SetActive(true);
                    this.m_View.searchGroup.SetActive(false);
                    ListFriends();
                    break;
                case 1:
                    this.m_View.friendListGroup.SetActive(false);
                    this.m_View.friendRequestGroup.SetActive(true);
                    this.m_View.listGroup.SetActive(true);
                    this.m_View.searchGroup.SetActive(false);
                    ListPendingRequests();
                    break;
                case 2:
                    this.m_View.friendListGroup.SetActive(false);
                    this.m_View.friendRequestGroup.SetActive(false);
                    this.m_View.searchGroup.SetActive(true);
                    ListRecommendUser();
                    break;
            }
        }

        private void OnVisitFriend()
        {
            // Nothing happens without a selected row. The host name and popularity that are stored
            // come from the selected account.
            if (currentSelected != null)
            {
                SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().LoadAndConnectToGameServer(currentSelected.accountDat.account_id);
                GameFacade.SetHostName(currentSelected.accountDat.nickname);
                GameFacade.SetHostPopularity((int)currentSelected.accountDat.popularity);
            }
        }

        private void OnFriendListEntryClick(FriendListEntry entry)
        {
            if (currentSelected != null) {
                currentSelected.setSelected(false);
            }
            this.currentSelected = entry;
            this.currentSelected.setSelected(true);

            // The friend-list group is hidden when the local player's own row is selected and
            // shown for anyone else.
            if (currentSelected.accountDat.account_id == GameFacade.LocalPlayerUserID)
            {
                m_View.friendListGroup.SetActive(false);
            }
            else
            {
                m_View.friendListGroup.SetActive(true);
            }
        }

        private void OnCloseClicked()
        {
            // ToggleFriend with no arguments asks for the panel to close.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ToggleFriend, new object[0]);
        }
    }
}
