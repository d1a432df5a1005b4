/*
 * Lists elevator stops for the cave and travels to the chosen one. Each time the UI opens, the
 * previous rows are destroyed and one entry is generated for every fifth level up to the last
 * explored level. Rows are then built from a prefab under the grid, and the first row is selected.
 * Clicking a row moves the selection; Go asks ExploreManager to travel to the selected level, and
 * Exit or Close dispatch the toggle event.
 */
using System.Collections.Generic;
using TsiU;
using SolneZa;
using DG.Tweening;
using Winter;
using UnityEngine;

namespace COW
{
    public class UIHudCaveElevatorController : UIBaseController
    {
        private HudCaveElevatorView m_View;

        protected GameObject m_objectItemPrefabRes;

        List<UIHudCaveElevatorDataItem> m_lstItems = new List<UIHudCaveElevatorDataItem>();

        private UIHudCaveElevatorDataItem currentSelectedItem;

        Player _currentPlayer;

        ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;


        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDCAVEELEVATOR;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // 初始化界面
            m_View = CreateView<HudCaveElevatorView>();

            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(m_View.ItemListScrollView);

            {
                // Row prefab, loaded once here and instantiated for each entry in RefreshList.
                m_objectItemPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDCAVEELEVATOR_LISTITEM, false) as GameObject;
            }
            //init listener
            {
                EventDelegate.Add(m_View.BtnGo.onClick, OnGoBtnClick);
                EventDelegate.Add(m_View.BtnExit.onClick, OnExitBtnClick);
                EventDelegate.Add(m_View.BtnClose.onClick, OnExitBtnClick);
            }
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // Row objects from the previous opening are destroyed before the list is rebuilt, so
            // rows do not pile up across openings.
            foreach (UIHudCaveElevatorDataItem oldItem in m_lstItems)
            {
                NGUITools.Destroy(oldItem.itemGO);
            }
            m_lstItems.Clear();
            currentSelectedItem = null;
            AddListData();
            RefreshList();

            // With no entries nothing is selected, and Go then does nothing.
            if (m_lstItems.Count > 0)
            {
                OnItemLineClick(m_lstItems[0]);
            }
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        private void AddListData()
        {
            uint theMaxLevel = ExploreManager.instance.LastExploreLevel;

            // Entries start at level 1 in steps of 5: with LastExploreLevel 12, i takes 0, 5 and
            // 10, giving levels 1, 6 and 11; with 0 the list stays empty.
            for (int i = 0; i < theMaxLevel; i += 5)
            {
                UIHudCaveElevatorDataItem item = new UIHudCaveElevatorDataItem()
                {
                    itemName = (i + 1).ToString(),
                    level = (uint)(i + 1)
                };
                Debug.Log("add item:" + i);

                m_lstItems.Add(item);
            }
        }

        private void RefreshList()
        {
            foreach (UIHudCaveElevatorDataItem item in m_lstItems)
            {
                item.itemGO = NGUITools.AddChild(m_View.Grid.gameObject, m_objectItemPrefabRes);
                item.SetupItem(m_View.Grid);
                // The delegate binds the handler by its method name and passes the row's data
                // item, so renaming OnItemLineClick or changing its parameter would break row
                // clicks.
                EventDelegate clickDelegate = new EventDelegate(this, "OnItemLineClick");
                clickDelegate.parameters[0] = new EventDelegate.Parameter(item);
                item.itemGO.GetComponentInChildren<UIButton>().onClick.Add(clickDelegate);
            }

            // One row per line lays the grid out as a single column.
            m_View.Grid.maxPerLine = 1;
            m_View.ItemListScrollView.RepositionGrid(m_View.Grid);
        }

        private void OnItemLineClick(UIHudCaveElevatorDataItem item)
        {
            AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID);
            // Only one row stays highlighted: the previous selection is cleared before the new one
            // is marked.
            if (currentSelectedItem != null)
            {
                currentSelectedItem.setSelected(false);
            }

            currentSelectedItem = item;
            currentSelectedItem.setSelected(true);
        }

        private void OnGoBtnClick()
        {
            if (currentSelectedItem != null)
            {
                ExploreManager.instance.ExploreToLevel(currentSelectedItem.level);
            }
        }

        private void OnExitBtnClick()
        {
            EventDispatcher dispatcher = GameFacade.CurrentGameEventDispatcher();

            dispatcher.DispatchEvent(EventID.ToggleCaveElevator);
        }

        private Player getPlayer()
        {
            // The local player is looked up once and cached.
            if (_currentPlayer == null)
            {
                _currentPlayer = GameFacade.CurrentLocalPlayer();
            }

            return _currentPlayer;
        }
    }
}
