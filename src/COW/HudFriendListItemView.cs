/*
 * Caches the widgets of one list entry: two head sprites, a name label, enabled and selected
 * backgrounds, four action buttons and a level label. OnInit gets the UIItemReference on the
 * holder once and fetches each widget by the string key matching its field name. Nothing is shown,
 * hidden or bound here.
 */
using SolneZa;

namespace COW
{
	public class HudFriendListItemView : UIBaseView
	{
		public UISprite fakeHeadM;
		public UISprite fakeHeadF;
		public UILabel LabelName;
		public UISprite BgEnable;
		public UISprite BgSelected;
		public UIButton AddFriendButton;
		public UIButton RemoveButton;
		public UIButton AcceptButton;
		public UIButton RejectButton;
		public UILabel farmLevelLabel;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			fakeHeadM = reference.GetItem<UISprite>("fakeHeadM");
			fakeHeadF = reference.GetItem<UISprite>("fakeHeadF");
			LabelName = reference.GetItem<UILabel>("LabelName");
			BgEnable = reference.GetItem<UISprite>("BgEnable");
			BgSelected = reference.GetItem<UISprite>("BgSelected");
			AddFriendButton = reference.GetItem<UIButton>("AddFriendButton");
			RemoveButton = reference.GetItem<UIButton>("RemoveButton");
			AcceptButton = reference.GetItem<UIButton>("AcceptButton");
			RejectButton = reference.GetItem<UIButton>("RejectButton");
			farmLevelLabel = reference.GetItem<UILabel>("farmLevelLabel");
		}
	}
}
