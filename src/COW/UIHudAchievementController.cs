/*
 * Shows a grid of collectible items split into seven tabs, marking each item locked unless the
 * player's FarmDex contains its id. AddTabAchievement rebuilds the shared m_lstAchievementItems
 * for one tab and records that tab's unlocked fraction. RefreshList maps that list onto the grid's
 * children, reusing children that exist and creating the rest from the item prefab. On open every
 * tab is computed from 6 down to 0, so all percentages are known before they go to the toggle
 * group and the list ends up holding tab 0. Changing tab recomputes only the selected tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using TsiU;
using Winter;

namespace COW {
	public class UIHudAchievementController :UIBaseController {
		
		private HudAchievementView m_View = null;
		/// <summary>
		/// When true, every item counts as unlocked, whatever the FarmDex holds.
		/// </summary>
		public static bool HackAchievements = false;
		
		private List<UIHudAchievementDataItem> m_lstAchievementItems = new List<UIHudAchievementDataItem>();
		protected GameObject m_AchievementItemPrefabRes;
		
		/// <summary>
		/// Indexed by tab, 0 to 6; each entry lists the item types shown on that tab, and
		/// UnlockPercentValues uses the same indexes.
		/// </summary>
		private List<EItemType>[] AchievementCategories;
		private float[] UnlockPercentValues;
		private int CurrentTabIndex{get{ return m_View.toggleBtnGroup.getSelectedIdx (); }}
		
		public UIHudAchievementController () : base () {}
		
		public static ResourceID GetResourceID () { return ResourceIDDef.UIACHIEVEMENT; }
		
		protected override void OnUIInit () {
			base.OnUIInit ();
			m_View = CreateView<HudAchievementView> ();
			m_View.toggleBtnGroup.Init ();
			UIScrollViewDragRepositionHelper.AddDragRepositionHelper (m_View.dataListView);
			m_AchievementItemPrefabRes = TSingleton<ResourceManager>.instance.GetResource (ResourceIDDef.UIACHIEVEMENT_ITEM, false) as GameObject;
			EventDelegate.Add (m_View.closeButton.onClick, OnCloseClicked);
			EventDelegate.Add (m_View.toggleBtnGroup.OnSelectionChange, OnCategoryChange);
			InitAchievementCategories ();
		}
		
		private void InitAchievementCategories ()
		{
			UnlockPercentValues = new float[7];
			AchievementCategories = new List<EItemType>[7];
			
			List<EItemType> list = new List<EItemType> ();
			list.Add (EItemType.EItem_Seed);
			list.Add (EItemType.EItem_Farming);
			list.Add (EItemType.EItem_Fertilizer);
			AchievementCategories [0] = list;
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Egg);
			list.Add (EItemType.EItem_Animal);
			AchievementCategories [1] = list;		
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Furniture);
			list.Add (EItemType.EItem_Building);
			list.Add (EItemType.EItem_WallPaper);
			AchievementCategories [2] = list;		
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Fish);
			AchievementCategories [3] = list;			
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Dish);
			AchievementCategories [4] = list;		
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Tool);
			AchievementCategories [5] = list;		
			
			list = new List<EItemType> ();
			list.Add (EItemType.EItem_Basic);
			list.Add (EItemType.EItem_SpecialRes);
			list.Add (EItemType.EItem_SkillBook);
			AchievementCategories [6] = list;
		}
		
		protected override void OnUIOpen () {
			base.OnUIOpen ();
			// Runs in reverse so tab 0 is built last; the shared item list and countLabel are left
			// showing tab 0 when RefreshList runs.
			for(int i = 6; i >= 0; i--)
			{
				AddTabAchievement(i);
			}
			RefreshList();
			m_View.toggleBtnGroup.setPercentValue(UnlockPercentValues);
		}
		
		protected override void OnUIDestory () {
			base.OnUIDestory ();
		}
		
		private void AddTabAchievement (int tabIndex)
		{
			Player player = GameFacade.CurrentLocalPlayer ();
			EItemType[] iTypes = AchievementCategories [tabIndex].ToArray ();
			List<ItemDataBase> itemBases = ShopManager.Instance.GetItemDataBaseListWithSort (iTypes);
			string itemName = string.Empty;
			string iconSpr = string.Empty;
			int unlockNum = 0;
			for (int i = 0; i < itemBases.Count; i++) {
				ItemDataBase vo = itemBases [i];
				iconSpr = vo.Icon;
				itemName = vo.GetLocalizedName ();
				
				UIHudAchievementDataItem item = null;
				// Entries are reused by position and the list only grows as needed; stale entries
				// beyond this tab's count are trimmed below.
				if (i >= m_lstAchievementItems.Count) {
					UIHudAchievementDataItem itemNew = new UIHudAchievementDataItem ();
					m_lstAchievementItems.Add (itemNew);
				}
				
				item = m_lstAchievementItems [i];
				item.itemName = itemName;
				item.itemDB = vo;
				item.iconSpr = iconSpr;
				// The item id is narrowed to ushort for the FarmDex lookup.
				item.isLocked = !HackAchievements && !player.FarmDex.ContainItem ((ushort)vo.ID);
				
				if (!item.isLocked) {
					unlockNum ++;
				}
			}
			
			// Drops entries left over from a tab that had more items, so the list length equals
			// this tab's item count.
			if (itemBases.Count < m_lstAchievementItems.Count) {
				m_lstAchievementItems.RemoveRange (itemBases.Count, m_lstAchievementItems.Count - itemBases.Count);
			}
			// Example: 3 unlocked out of 12 items stores 0.25 for this tab.
			UnlockPercentValues[tabIndex] = (float)unlockNum / (float)itemBases.Count;
			// Because the label is overwritten on each call, it shows the count for the last tab
			// computed.
			m_View.countLabel.text = unlockNum.ToString() + " / " + itemBases.Count.ToString();
		}
		
		//Refresh DataList
		private void RefreshList ()
		{
			for (int i = 0; i < m_lstAchievementItems.Count; i++) {
				UIHudAchievementDataItem item = m_lstAchievementItems [i];
				GameObject itemGo = null;
				// Existing grid children are reused by position and re-shown; only missing ones
				// are created from the prefab.
				if (i < m_View.dataListGrid.gameObject.transform.childCount) {
					itemGo = m_View.dataListGrid.gameObject.transform.GetChild (i).gameObject;
					itemGo.SetActive (true);
				} else {
					itemGo = NGUITools.AddChild (m_View.dataListGrid.gameObject, m_AchievementItemPrefabRes);
				}
				item.itemGO = itemGo;
				item.SetupItem (m_View.dataListGrid);
				
				// The handler is bound by method name, with the clicked item passed as its first
				// parameter.
				EventDelegate onItemClick = new EventDelegate (this, "OnItemLineClick");
				onItemClick.parameters [0] = new EventDelegate.Parameter (item);
				item.itemGO.GetComponentInChildren<UIButton> ().onClick.Add (onItemClick);
			}
			
			
			m_View.dataListGrid.maxPerLine = 5;
			// Children beyond the current item count are hidden, not destroyed, so a longer tab
			// can reuse them later.
			for (int i = m_lstAchievementItems.Count; i < m_View.dataListGrid.gameObject.transform.childCount; i++) {
				m_View.dataListGrid.gameObject.transform.GetChild (i).gameObject.SetActive (false);
			}
			
			m_View.dataListView.RepositionGrid (m_View.dataListGrid);
		}
		
		private void OnItemLineClick (UIHudAchievementDataItem item)
		{
		}
		
		private void OnCategoryChange()
		{
			int tabIndex = m_View.toggleBtnGroup.getSelectedIdx();
			AddTabAchievement(tabIndex);					
			RefreshList ();
		}
		
		private void OnCloseClicked()
		{
			// Closing is requested through the event dispatcher; this method does not close the
			// panel itself.
			GameFacade.CurrentGameEventDispatcher().DispatchEvent(76);
		}
	}
}
