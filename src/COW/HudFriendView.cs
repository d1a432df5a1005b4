/*
 * Caches the widgets of a window: a close button, a market button, a scrollable data list and a
 * toggle group. It also caches three content groups, one holding a search input and its start
 * button. OnInit looks up each widget by string key in the holder's UIItemReference. This class
 * sets no visibility and binds no clicks.
 */
using SolneZa;

namespace COW
{
	public class HudFriendView : UIBaseView
	{
		public UIButton closeButton;
		public UIButton BtnVisitMarket;
		public UnityEngine.GameObject listGroup;
		public UIScrollView dataListView;
		public UIGrid dataListGrid;
		public UIGeneralChoosen toggleBtnGroup;
		public UnityEngine.GameObject friendListGroup;
		public UIButton visitFriendButton;
		public UnityEngine.GameObject friendRequestGroup;
		public UnityEngine.GameObject searchGroup;
		public UIInput SearchFriendInput;
		public UIButton startSearchBtn;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			// One GetComponent call serves all twelve lookups that follow.
			var reference = holder.GetComponent<UIItemReference>();
			closeButton = reference.GetItem<UIButton>("closeButton");
			BtnVisitMarket = reference.GetItem<UIButton>("BtnVisitMarket");
			listGroup = reference.GetItem<UnityEngine.GameObject>("listGroup");
			dataListView = reference.GetItem<UIScrollView>("dataListView");
			dataListGrid = reference.GetItem<UIGrid>("dataListGrid");
			toggleBtnGroup = reference.GetItem<UIGeneralChoosen>("toggleBtnGroup");
			friendListGroup = reference.GetItem<UnityEngine.GameObject>("friendListGroup");
			visitFriendButton = reference.GetItem<UIButton>("visitFriendButton");
			friendRequestGroup = reference.GetItem<UnityEngine.GameObject>("friendRequestGroup");
			searchGroup = reference.GetItem<UnityEngine.GameObject>("searchGroup");
			SearchFriendInput = reference.GetItem<UIInput>("SearchFriendInput");
			startSearchBtn = reference.GetItem<UIButton>("startSearchBtn");
		}
	}
}
