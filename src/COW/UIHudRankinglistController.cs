/*
 * Shows the popularity ranking list with add-friend and visit buttons on each row. AddListData
 * builds the row data once from the ranking model and fills in the local rank label. RefreshList,
 * run on every open, pairs each row with a grid child, creating children only when too few exist
 * and hiding the rest. Friend-list updates from the friend model reset each row's isMyFriend flag,
 * and closing raises a toggle event instead of closing the window directly.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using message;
using Winter;

namespace COW
{
    public class UIHudRankinglistController : SolneZa.UIBaseController, SolneZa.IUIModelDataChangeObserver
    {
        protected UnityEngine.GameObject m_ItemPrefabRes;
        private HudRankinglistView m_View;
        private UIModelFriend m_model;
        /// <summary>
        /// Filled only once, so reopening the window reuses the same row data.
        /// </summary>
        private List<UIHudRankinglistDataItem> m_lstItems = new List<UIHudRankinglistDataItem>();
        private UIGrid _currentListGrid;
        private UIScrollView _currentScrollView;

        public UIHudRankinglistController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDRANKINGLIST;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<HudRankinglistView>();

            SolneZa.UIScrollViewDragRepositionHelper.AddDragRepositionHelper(this.m_View.dataListView);

            m_ItemPrefabRes = TsiU.TSingleton<SolneZa.ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDRANKINGLIST_LISTITEM) as UnityEngine.GameObject;

            EventDelegate.Add(m_View.closeButton.onClick, OnCloseClicked);

            this._currentListGrid = m_View.dataListGrid;
            this._currentScrollView = m_View.dataListView;

            UIModelFriend model = SolneZa.SingletonModule<SolneZa.UIModelManager>.instance.GetModel<UIModelFriend>();
            // Registered here and unregistered in OnUIDestory; both look up the same model from
            // the manager.
            model.RegisterDataChangedNotification(this);
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();

            // AddListData does nothing after the first successful fill, while RefreshList runs on
            // every open.
            AddListData();
            RefreshList();

            Winter.FarmManager.instance.StartTutorialIfNew(Winter.ETutorialType.Tutorial_OpenRank_);
        }

        protected override void OnUIDestory()
        {
            UIModelFriend model = SolneZa.SingletonModule<SolneZa.UIModelManager>.instance.GetModel<UIModelFriend>();
            model.UnRegisterDataChangedNotification(this);

            base.OnUIDestory();
        }

        public uint GetInterestedPropID(UIBaseModel model)
        {
            if (model.GetModelType() == (uint)UIModelId.Friend)
            {
                return UIModelFriend.PropID_FriendListUpdate;
            }

            return 0;
        }

        public void OnDataChanged(UIBaseModel model, uint propID, params object[] param)
        {
            if (model.GetModelType() == (uint)UIModelId.Friend)
            {
                UIModelFriend uiModelFriend = (UIModelFriend)model;

                if (BitArray.HasFlag(propID, UIModelFriend.PropID_FriendListUpdate))
                {
                    foreach(var item in m_lstItems)
                    {
                        item.isMyFriend = uiModelFriend.IsFriend(item.accountID);
                    }
                }
            }
        }

        private void AddListData()
        {
            if (m_lstItems.Count > 0)
            {
                return;
            }

            var model = SingletonModule<UIModelManager>.instance.GetModel<UIModelRanking>();
            // With no data the list stays empty, so a later open tries again.
            if (null == model.RankingResPopularity || null == model.RankingResPopularity.data)
            { 
                return;
            }

            var friendModel = SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>();

            foreach (RankingData r in model.RankingResPopularity.data)
            {
                UIHudRankinglistDataItem item = new UIHudRankinglistDataItem()
                {
                    accountID = r.profile.account_id,
                    popularity = r.score,
                    userName = r.profile.nickname,
                    isMale = r.profile.gender == 0,
                    rank = r.position,
                    farmLevel = (uint)r.score,
                    isMyFriend = friendModel.IsFriend(r.profile.account_id),
                };

                m_lstItems.Add(item);
            }

            // Cast from the ranking position for the "300+" cap in setMyRank.
            this.setMyRank((int)model.RankingResPopularity.self_data.position);
        }

        private void RefreshList()
        {
            Player player = GameFacade.CurrentLocalPlayer();
            bool isVisitorAllowed = true;

            // Visiting is disabled for every row while the local player owns a stall in the big
            // market; the player is only dereferenced once IsInBigMarket is true.
            if (FarmManager.instance.IsInBigMarket() && player.IsStallOwner)
            {
                // Visit button is disabled
                isVisitorAllowed = false;
            }

            for (int i = 0; i < m_lstItems.Count; i++)
            {
                UIHudRankinglistDataItem item = m_lstItems[i];

                UnityEngine.GameObject itemGo = null;
                // Grid children are reused by index; a child hidden by an earlier refresh is
                // turned back on.
                if (i < m_View.dataListGrid.gameObject.transform.childCount)
                {
                    itemGo = m_View.dataListGrid.gameObject.transform.GetChild(i).gameObject;
                    itemGo.SetActive(true);
                }
                else
                {
                    itemGo = NGUITools.AddChild(m_View.dataListGrid.gameObject, m_ItemPrefabRes);
                }
                item.itemGO = itemGo;
                item.SetupItem(m_View.dataListGrid);

                if (!isVisitorAllowed) {
                    item.toggleVisitEnabled(false);
                }

                // NGUI resolves the handler by method name, so renaming OnAddFriendClick or
                // OnVisitUserClick breaks these buttons without a compile error; parameters[0]
                // binds the row's item as the argument.
                EventDelegate addEd = new EventDelegate(this, "OnAddFriendClick");
                addEd.parameters[0] = new EventDelegate.Parameter(item);
                item.OnAddFriend.Add(addEd);

                EventDelegate viEd = new EventDelegate(this, "OnVisitUserClick");
                viEd.parameters[0] = new EventDelegate.Parameter(item);
                item.OnVisit.Add(viEd);
            }

            // One item per line gives a single column.
            m_View.dataListGrid.maxPerLine = 1;

            // Surplus children from a longer earlier list are hidden rather than destroyed, ready
            // for reuse.
            for (int i = m_lstItems.Count; i < m_View.dataListGrid.gameObject.transform.childCount; i++)
            {
                m_View.dataListGrid.gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }

            m_View.dataListView.RepositionGrid(m_View.dataListGrid);
        }

        private void OnAddFriendClick(UIHudRankinglistDataItem item)
        {
            SolneZa.SingletonModule<SolneZa.UIModelManager>.instance.GetModel<UIModelFriend>()
                .RequestAddFriend(GameFacade.LocalPlayerUserID, item.accountID);
        }

        private void OnVisitUserClick(UIHudRankinglistDataItem item)
        {
            TsiU.TSingleton<GameMapsManager>.instance.SelectMapByMode(EGameModeType.Farm);
            // Switches to farm mode, then connects to the game server for the chosen account; the
            // host name and popularity are stored for the visited farm.
            SolneZa.SingletonModule<SolneZa.UIModelManager>.instance.GetModel<UIModelLogin>().LoadAndConnectToGameServer(item.accountID);

            GameFacade.SetHostName(item.userName);
            GameFacade.SetHostPopularity(item.popularity);
        }

        private void OnCloseClicked()
        {
            // The window does not close itself; whatever listens for ToggleRankinglist handles
            // that.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)SolneZa.EventID.ToggleRankinglist, new object[] { });
        }

        private void setMyRank(int rank) {
            // Example: 301 shows "300+", while 300 shows "300".
            if (rank > 300) {
                m_View.MyRankLabel.text = "300+";
            }
            else {
                m_View.MyRankLabel.text = rank.ToString();
            }
        }
    }
}
