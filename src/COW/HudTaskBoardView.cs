/*
 * Caches every widget of the task board window from the holder's UIItemReference in one OnInit
 * pass. The fields fall into three groups that match the comments below. The first is the main
 * task entry with three reward slots and its buttons. The second is the task intro panel with
 * three requirement and three reward inventory slots. The third is a scroll view with its grid.
 */
using UnityEngine;

namespace COW
{
	public class HudTaskBoardView : SolneZa.UIBaseView
	{
		/// <summary>
		/// mainTaskGroup is typed as UIButton, so the whole main-task entry is fetched as a
		/// clickable button rather than as a plain widget.
		/// </summary>
		public UIButton mainTaskGroup;
		/// <summary>
		/// The view exposes exactly three reward slots, numbered 0 to 2, as separate fields rather
		/// than as an array.
		/// </summary>
		public UITaskItemSlot mainTaskRewardItem0;
		public UITaskItemSlot mainTaskRewardItem1;
		public UITaskItemSlot mainTaskRewardItem2;
		public UILabel mainTaskNameLabel;
		public UILabel mainTaskGoldBonusLabel;
		public UILabel mainTaskExpBonusLabel;
		public UISprite mainTaskSelectedFrame;
		public UIButton BtnClose;
		public UIButton BtnRefreshDailyBtn;
		public UILabel LblRefresh;
		public UIButton BtnGetReward;

		// Task Intro
		public GameObject taskIntroGroup;
		public UILabel TargetNameTitle;
		public UILabel LabelDetail;
		public UILabel RequirementTitle;
		public UITipTextItem tipItem;
		public UILabel labelName;
		public UISprite tipBg;
		public UISprite tipArrow;
		/// <summary>
		/// The intro's requirement and reward slots are UIInventorySlot, unlike the UITaskItemSlot
		/// rewards of the main task entry.
		/// </summary>
		public UIInventorySlot requirementSlotInst0;
		public UIInventorySlot requirementSlotInst1;
		public UIInventorySlot requirementSlotInst2;
		public UILabel LabelRewardMoney;
		public UILabel LabelRewardExp;
		public UIInventorySlot rewardSlotInst0;
		public UIInventorySlot rewardSlotInst1;
		public UIInventorySlot rewardSlotInst2;

		// UI scroll item
		public UIScrollView taskListScrollView;
		/// <summary>
		/// Grid is looked up under the bare key "Grid", so the holder's reference must register it
		/// under exactly that name.
		/// </summary>
		public UIGrid Grid;

		public HudTaskBoardView ()
		{
		}

		/// <summary>
		/// Fields are assigned only here, and until OnInit runs they hold their null default.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();

			// main task
			mainTaskGroup = itemReference.GetItem<UIButton>( "mainTaskGroup");
			mainTaskRewardItem0 = itemReference.GetItem<UITaskItemSlot>( "mainTaskRewardItem0");
			mainTaskRewardItem1 = itemReference.GetItem<UITaskItemSlot>( "mainTaskRewardItem1");
			mainTaskRewardItem2 = itemReference.GetItem<UITaskItemSlot>( "mainTaskRewardItem2");
			mainTaskNameLabel = itemReference.GetItem<UILabel>( "mainTaskNameLabel");
			mainTaskGoldBonusLabel = itemReference.GetItem<UILabel>( "mainTaskGoldBonusLabel");
			mainTaskExpBonusLabel = itemReference.GetItem<UILabel>( "mainTaskExpBonusLabel");
			mainTaskSelectedFrame = itemReference.GetItem<UISprite>( "mainTaskSelectedFrame");

			BtnClose = itemReference.GetItem<UIButton>( "BtnClose");
			BtnRefreshDailyBtn = itemReference.GetItem<UIButton>( "BtnRefreshDailyBtn");
			LblRefresh = itemReference.GetItem<UILabel>( "LblRefresh");
			BtnGetReward = itemReference.GetItem<UIButton>( "BtnGetReward");

			// Task Intro
			taskIntroGroup = itemReference.GetItem<GameObject>( "taskIntroGroup");
			// taskIntroGroup, just above, is requested as a GameObject, while the rest of the
			// intro is fetched as specific NGUI component types.
			TargetNameTitle = itemReference.GetItem<UILabel>( "TargetNameTitle");
			LabelDetail = itemReference.GetItem<UILabel>( "LabelDetail");
			RequirementTitle = itemReference.GetItem<UILabel>( "RequirementTitle");
			tipItem = itemReference.GetItem<UITipTextItem>( "tipItem");
			labelName = itemReference.GetItem<UILabel>( "labelName");
			tipBg = itemReference.GetItem<UISprite>( "tipBg");
			tipArrow = itemReference.GetItem<UISprite>( "tipArrow");
			// The three requirement slots use keys ending in 0 to 2. Renaming one of those entries
			// on the holder's reference requires changing the matching string here.
			requirementSlotInst0 = itemReference.GetItem<UIInventorySlot>( "requirementSlotInst0");
			requirementSlotInst1 = itemReference.GetItem<UIInventorySlot>( "requirementSlotInst1");
			requirementSlotInst2 = itemReference.GetItem<UIInventorySlot>( "requirementSlotInst2");
			LabelRewardMoney = itemReference.GetItem<UILabel>( "LabelRewardMoney");
			LabelRewardExp = itemReference.GetItem<UILabel>( "LabelRewardExp");
			rewardSlotInst0 = itemReference.GetItem<UIInventorySlot>( "rewardSlotInst0");
			rewardSlotInst1 = itemReference.GetItem<UIInventorySlot>( "rewardSlotInst1");
			rewardSlotInst2 = itemReference.GetItem<UIInventorySlot>( "rewardSlotInst2");

			// UI scroll item
			taskListScrollView = itemReference.GetItem<UIScrollView>( "taskListScrollView");
			Grid = itemReference.GetItem<UIGrid>( "Grid");
		}
	}
}
