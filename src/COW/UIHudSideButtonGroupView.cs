/*
 * Caches all widgets of a HUD side panel from the holder's UIItemReference in a single OnInit
 * pass. The fields form groups that follow the comments below: a side info banner, an emotion
 * picker with tabs and a scroll grid, music and sound toggles, and an announcement button with its
 * count. They continue with a debug group of buttons, a chat input group, a right-side group of
 * buttons, and a standalone inventory button.
 */
using UnityEngine;

namespace COW
{
	public class UIHudSideButtonGroupView : SolneZa.UIBaseView
	{
		// Side Info Banner
		public UISideInfoBannerGroup  sideInfoBannerGroup;
		/// <summary>
		/// The banner group and the single banner are separate component types, each fetched under
		/// its own key.
		/// </summary>
		public UISideInfoBanner  sideInfoBanner;
		/// <summary>
		/// iconContainer, countLabel and bg use short generic keys, so the holder's reference must
		/// register them under exactly these names.
		/// </summary>
		public UISprite  iconContainer;
		public UILabel  countLabel;
		public UISprite  bg;

		// Chatting Emotion Group
		public UIChattingEmotionGroup chattingEmotionGroup;
		/// <summary>
		/// The emotion group's tabs are two indexed buttons, tabBtnGroup_0 and tabBtnGroup_1, plus
		/// a keyboard tab button.
		/// </summary>
		public UIButton tabBtnGroup_0;
		public UIButton tabBtnGroup_1;
		public UIButton tabBtnKeyboard;
		public UIScrollView  emotionListView;
		public UIGrid  emotionListGrid;
		public UIButton closeChattingGroupBtn;

		// setting btn container
		public UIWidget btnSpecContainer;
		/// <summary>
		/// Music and sound effects are UIToggles, so their on/off state is held by the toggle
		/// components.
		/// </summary>
		public UIToggle btnMusicToggle;
		public UIToggle btnSfxToggle;

		// announcement
		public UIButton btnAnnouncement;
		public UILabel LblAnnouncementCount;

		// right side group
		public GameObject debugGroup;
		/// <summary>
		/// These four buttons belong to the group headed by debugGroup, which is fetched as a
		/// GameObject.
		/// </summary>
		public UIButton GameInfoBtn;
		public UIButton btnTeleToHome;
		public UIButton btnRankinglist;
		public UIButton btnFacebook;

		// chatting
		public UIWidget chattingGroup;
		/// <summary>
		/// The chat group pairs a UIInput with a separate display label and two buttons.
		/// </summary>
		public UIInput ChattingIpt;
		public UILabel ChattingLabel;
		public UIButton btnChattingGeneralBtn;
		public UIButton btnChattingClose;

		// right side group
		public GameObject rightSideGroup;
		public UIButton btnSpec;
		public UIButton btnChattingEmotion;
		public UIButton btnViewStyle;

		/// <summary>
		/// InventoryBtn belongs to no group. InventoryBtnView uses the same key, but each view
		/// reads its own holder.
		/// </summary>
		public UIButton InventoryBtn;

		public UIHudSideButtonGroupView ()
		{
		}

		/// <summary>
		/// Assignments run group by group in field order, and fields keep their null default until
		/// this method runs.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			// Side info banner
			sideInfoBannerGroup = itemReference.GetItem<UISideInfoBannerGroup>("sideInfoBannerGroup");
			sideInfoBanner = itemReference.GetItem<UISideInfoBanner>("sideInfoBanner");
			iconContainer = itemReference.GetItem<UISprite>("iconContainer");
			countLabel = itemReference.GetItem<UILabel>("countLabel");
			bg = itemReference.GetItem<UISprite>("bg");

			// Chatting Emotion Group
			chattingEmotionGroup = itemReference.GetItem<UIChattingEmotionGroup>("chattingEmotionGroup");
			tabBtnGroup_0 = itemReference.GetItem<UIButton>("tabBtnGroup_0");
			tabBtnGroup_1 = itemReference.GetItem<UIButton>("tabBtnGroup_1");
			tabBtnKeyboard = itemReference.GetItem<UIButton>("tabBtnKeyboard");
			emotionListView = itemReference.GetItem<UIScrollView>("emotionListView");
			emotionListGrid = itemReference.GetItem<UIGrid>("emotionListGrid");
			closeChattingGroupBtn = itemReference.GetItem<UIButton>("closeChattingGroupBtn");

			// setting code
			btnSpecContainer = itemReference.GetItem<UIWidget>("btnSpecContainer");
			btnMusicToggle = itemReference.GetItem<UIToggle>("btnMusicToggle");
			btnSfxToggle = itemReference.GetItem<UIToggle>("btnSfxToggle");


			// announcement
			btnAnnouncement = itemReference.GetItem<UIButton>("btnAnnouncement");
			LblAnnouncementCount = itemReference.GetItem<UILabel>("LblAnnouncementCount");

			// Right Side Group
			debugGroup = itemReference.GetItem<GameObject>("debugGroup");
			GameInfoBtn = itemReference.GetItem<UIButton>("GameInfoBtn");
			btnTeleToHome = itemReference.GetItem<UIButton>("btnTeleToHome");
			btnRankinglist = itemReference.GetItem<UIButton>("btnRankinglist");
			btnFacebook = itemReference.GetItem<UIButton>("btnFacebook");

			// Chatting Group
			chattingGroup = itemReference.GetItem<UIWidget>("chattingGroup");
			ChattingIpt = itemReference.GetItem<UIInput>("ChattingIpt");
			ChattingLabel = itemReference.GetItem<UILabel>("ChattingLabel");
			btnChattingGeneralBtn = itemReference.GetItem<UIButton>("btnChattingGeneralBtn");
			btnChattingClose = itemReference.GetItem<UIButton>("btnChattingClose");

			// Right code
			rightSideGroup = itemReference.GetItem<GameObject>("rightSideGroup");
			btnSpec = itemReference.GetItem<UIButton>("btnSpec");
			btnChattingEmotion = itemReference.GetItem<UIButton>("btnChattingEmotion");
			btnViewStyle = itemReference.GetItem<UIButton>("btnViewStyle");

			InventoryBtn = itemReference.GetItem<UIButton>("InventoryBtn");

		}
	}
}
