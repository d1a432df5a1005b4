/*
 * Gathers the widgets of an item detail window into public fields. These are 3D model objects, a
 * tab group, panels, a title, an icon texture and an amount label. There is also a detail group
 * with level and extra-info labels, a sell-price group, and a split group with its frame, buttons
 * and slot button. OnInit reads the UIItemReference on the holder once and fetches all 30 widgets
 * by string keys equal to the field names. Nothing is shown, hidden or populated here.
 */
using SolneZa;

namespace COW
{
	public class HudFullItemInfoView : UIBaseView
	{
		public UnityEngine.GameObject group3DModel;
		public UnityEngine.GameObject modelContainer;
		public UnityEngine.GameObject itemModel;
		/// <summary>
		/// TabSwitchGroup uses UIGeneralChoosen, the same type HudFriendView stores as
		/// toggleBtnGroup.
		/// </summary>
		public UIGeneralChoosen TabSwitchGroup;
		public UIButton BtnAchievement;
		/// <summary>
		/// Two panels are kept, container and groupPanel, each fetched under its own key.
		/// </summary>
		public UIPanel container;
		public UIPanel groupPanel;
		public UIButton BtnOpenSplitPanel;
		public UILabel itemTitleLabel;
		public UITexture itemIconTexture;
		public UILabel itemAmountLabel;
		public UnityEngine.GameObject itemDetailInfoGroup;
		public UILabel itemDetailLabel;
		public UILabel itemLevelTitleLabel;
		public UILabel itemLevelListLabel;
		public UILabel itemPlusInfoLabel;
		public UILabel itemPlusInfoTitleLabel;
		public UnityEngine.GameObject sellPriceGroup;
		public UILabel itemPriceLabel;
		public UILabel itemPricelTitleLabel;
		public UILabel itemPlusInfoTitle2Label;
		public UILabel itemPlusInfo2Label;
		/// <summary>
		/// These two are sprites here, whereas HudChemReactionView stores iconItemPlus and
		/// iconItemPlus2 as GameObjects.
		/// </summary>
		public UISprite iconItemPlus;
		public UISprite iconItemPlus2;
		public UnityEngine.GameObject splitItemGroup;
		public UISprite selectSplitItemFrame;
		public UIButton BtnBackToDetailInfo;
		public UIButton BtnSplitOne;
		public UIButton BtnSplitSelected;
		/// <summary>
		/// SplitItemSlotBtn is fetched through the same generic GetItem as the built-in widget
		/// types.
		/// </summary>
		public SplitItemSlotBtn splitItemBtn;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			// Every lookup below reuses this single component reference.
			var reference = holder.GetComponent<UIItemReference>();
			group3DModel = reference.GetItem<UnityEngine.GameObject>("group3DModel");
			modelContainer = reference.GetItem<UnityEngine.GameObject>("modelContainer");
			itemModel = reference.GetItem<UnityEngine.GameObject>("itemModel");
			TabSwitchGroup = reference.GetItem<UIGeneralChoosen>("TabSwitchGroup");
			BtnAchievement = reference.GetItem<UIButton>("BtnAchievement");
			container = reference.GetItem<UIPanel>("container");
			groupPanel = reference.GetItem<UIPanel>("groupPanel");
			BtnOpenSplitPanel = reference.GetItem<UIButton>("BtnOpenSplitPanel");
			itemTitleLabel = reference.GetItem<UILabel>("itemTitleLabel");
			itemIconTexture = reference.GetItem<UITexture>("itemIconTexture");
			itemAmountLabel = reference.GetItem<UILabel>("itemAmountLabel");
			itemDetailInfoGroup = reference.GetItem<UnityEngine.GameObject>("itemDetailInfoGroup");
			itemDetailLabel = reference.GetItem<UILabel>("itemDetailLabel");
			itemLevelTitleLabel = reference.GetItem<UILabel>("itemLevelTitleLabel");
			itemLevelListLabel = reference.GetItem<UILabel>("itemLevelListLabel");
			itemPlusInfoLabel = reference.GetItem<UILabel>("itemPlusInfoLabel");
			itemPlusInfoTitleLabel = reference.GetItem<UILabel>("itemPlusInfoTitleLabel");
			sellPriceGroup = reference.GetItem<UnityEngine.GameObject>("sellPriceGroup");
			itemPriceLabel = reference.GetItem<UILabel>("itemPriceLabel");
			itemPricelTitleLabel = reference.GetItem<UILabel>("itemPricelTitleLabel");
			itemPlusInfoTitle2Label = reference.GetItem<UILabel>("itemPlusInfoTitle2Label");
			itemPlusInfo2Label = reference.GetItem<UILabel>("itemPlusInfo2Label");
			iconItemPlus = reference.GetItem<UISprite>("iconItemPlus");
			iconItemPlus2 = reference.GetItem<UISprite>("iconItemPlus2");
			splitItemGroup = reference.GetItem<UnityEngine.GameObject>("splitItemGroup");
			selectSplitItemFrame = reference.GetItem<UISprite>("selectSplitItemFrame");
			BtnBackToDetailInfo = reference.GetItem<UIButton>("BtnBackToDetailInfo");
			BtnSplitOne = reference.GetItem<UIButton>("BtnSplitOne");
			BtnSplitSelected = reference.GetItem<UIButton>("BtnSplitSelected");
			splitItemBtn = reference.GetItem<SplitItemSlotBtn>("splitItemBtn");
		}
	}
}
