/*
 * Builds a selectable list of the local player's friends and, when Go is pressed, asks the login
 * model to connect to the game server for the selected friend's account id. Each open reads the
 * friend list from the friend model, rebuilds the data rows, spawns one prefab row per friend
 * under the grid and selects the first row. OnItemLineClick keeps exactly one row selected, and
 * Exit and Close both dispatch UI_TRANSFERSTATION_CLOSE.
 */
using System.Collections.Generic;
using SolneZa;
using TsiU;
using UnityEngine;
using message;

namespace COW
{
    /// <summary>
    /// UI控制器
    /// </summary>
    public class UIHudTransferStationController : UIBaseController
    {
        private HudTransferStationView m_View;

        protected GameObject m_objectItemPrefabRes = null;

        /// <summary>
        /// Rows are rebuilt on each open: earlier rows are destroyed and cleared, then OnUIOpen
        /// adds one per friend.
        /// </summary>
        private List<UIHudTransferStationDataItem> m_lstTransferStationItems = new List<UIHudTransferStationDataItem>();
        /// <summary>
        /// Stays null until a row is clicked or auto-selected; Go does nothing while it is null.
        /// </summary>
        private UIHudTransferStationDataItem currentSelectedItem;
        SolneZa.ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;


        /// <summary>
        /// Filled lazily by getPlayer.
        /// </summary>
        Player _currentPlayer;

        List<AccountInfo> friendsList;
        //----------------------------------------------------------------------------
        // 静态函数提供
        //----------------------------------------------------------------------------
        public static ResourceID GetResourceID()
        {
            return (ResourceIDDef.UIHUDTRANSFERSTATION);
        }

        //----------------------------------------------------------------------------
        // 基类接口
        //----------------------------------------------------------------------------
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<HudTransferStationView>();

            // 初始化界面对象
            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(m_View.ItemListScrollView);
            m_objectItemPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDTRANSFERSTATION_LISTITEM) as GameObject;
           
            EventDelegate.Add(m_View.BtnGo.onClick, OnGoBtnClick);
            EventDelegate.Add(m_View.BtnExit.onClick, OnExitBtnClick);
            // Close and Exit share one handler.
            EventDelegate.Add(m_View.BtnClose.onClick, OnExitBtnClick);
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();

            friendsList = SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().FriendList;

            // With a null friend list nothing is rebuilt, so rows from an earlier open stay as
            // they were.
            if (friendsList != null)
            {
                AddTransferStationListData();
                RefreshList();
                if (m_lstTransferStationItems.Count > 0)
                {
                    // The first friend is auto-selected so Go works without a click; with no
                    // friends nothing is selected, since the rebuild cleared the selection.
                    OnItemLineClick(m_lstTransferStationItems[0]);
                }
            }
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        // 物品列表初始化
        private void AddTransferStationListData()
        {
            foreach (UIHudTransferStationDataItem oldItem in m_lstTransferStationItems)
            {
                if (oldItem.itemGO != null)
                {
                    NGUITools.Destroy(oldItem.itemGO);
                }
            }
            m_lstTransferStationItems.Clear();
            // The selection is reset along with the rows, so it never points at a destroyed row.
            currentSelectedItem = null;

            for (int i = 0; i < friendsList.Count; i++)
            {
                UIHudTransferStationDataItem _dataItem = new UIHudTransferStationDataItem();
                _dataItem.itemName = friendsList[i].nickname;
                _dataItem.accountDat = friendsList[i];

                m_lstTransferStationItems.Add(_dataItem);
                Debug.Log("===================" + friendsList[i].account_id);
            }
            Debug.Log("MY USER ID==============" + getPlayer().UserID);
        }

        // 刷新物品列表
        private void RefreshList()
        {
            foreach (UIHudTransferStationDataItem item in m_lstTransferStationItems)
            {
                item.itemGO = NGUITools.AddChild(m_View.Grid.gameObject, m_objectItemPrefabRes);
                item.SetupItem(m_View.Grid);

                // EventDelegate binds OnItemLineClick by name with this row as its argument, so
                // renaming that method or changing its signature breaks the click.
                EventDelegate itemBtnClick = new EventDelegate(this, "OnItemLineClick");
                itemBtnClick.parameters[0] = new EventDelegate.Parameter(item);
                item.itemGO.GetComponentInChildren<UIButton>().onClick.Add(itemBtnClick);
            }
            // 物品栏Grid排序
            m_View.Grid.maxPerLine = 1;
            // One item per line gives a single column before the grid is repositioned.
            m_View.ItemListScrollView.RepositionGrid(m_View.Grid);

        }

        // 物品点击回调
        private void OnItemLineClick(UIHudTransferStationDataItem item)
        {

            AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID, 1f);

            // 取消上个选中状态
            if (currentSelectedItem != null)
            {
                // The previous row is deselected first so only one row shows as selected; clicking
                // the same row again just selects it again.
                currentSelectedItem.setSelected(false);
            }
            // 设置新的选中
            currentSelectedItem = item;
            currentSelectedItem.setSelected(true);
        }

        private void OnGoBtnClick()
        {
            if (currentSelectedItem != null)
            {
                // Connects using the account_id of the friend on the selected row.
                SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().LoadAndConnectToGameServer(currentSelectedItem.accountDat.account_id);
            }
        }

        private void OnExitBtnClick()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.UI_TRANSFERSTATION_CLOSE);
        }

        private Player getPlayer()
        {
            if (_currentPlayer == null)
            {
                _currentPlayer = GameFacade.CurrentLocalPlayer();
            }
            return _currentPlayer;
        }


    }
}
