/*
 * Binds a team-invite dialog's widgets from the holder's UIItemReference. These are a backdrop, a
 * textured panel, a title, a portrait placeholder widget, platform, player and description labels,
 * and yes and no buttons with their labels.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogTeamInviteView : SolneZa.UIBaseView
	{
		public UISprite Backdrop;
		public UITexture DialogPanel;
		public UILabel Title;
		/// <summary>
		/// PlayerPortraitPlaceholder is a bare UIWidget; the view holds no texture or sprite for
		/// the portrait itself.
		/// </summary>
		public UIWidget PlayerPortraitPlaceholder;
		public UILabel LabelPlatformName;
		public UILabel LabelPlayerName;
		public UILabel LabelDesc;
		/// <summary>
		/// Unlike the confirm dialog, this one has no close button: only btnYes and btnNo are
		/// fetched.
		/// </summary>
		public UIButton btnYes;
		public UILabel LabelBtnYes;
		public UIButton btnNo;
		public UILabel LabelBtnNo;

		public UIDialogTeamInviteView ()
		{
		}
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Backdrop = itemReference.GetItem<UISprite>( "Backdrop");
			DialogPanel = itemReference.GetItem<UITexture>( "DialogPanel");
			Title = itemReference.GetItem<UILabel>( "Title");
			PlayerPortraitPlaceholder = itemReference.GetItem<UIWidget>( "PlayerPortraitPlaceholder");
			LabelPlatformName = itemReference.GetItem<UILabel>( "LabelPlatformName");
			LabelPlayerName = itemReference.GetItem<UILabel>( "LabelPlayerName");
			LabelDesc = itemReference.GetItem<UILabel>( "LabelDesc");
			btnYes = itemReference.GetItem<UIButton>( "btnYes");
			LabelBtnYes = itemReference.GetItem<UILabel>( "LabelBtnYes");
			btnNo = itemReference.GetItem<UIButton>( "btnNo");
			LabelBtnNo = itemReference.GetItem<UILabel>( "LabelBtnNo");
		}
	}
}
