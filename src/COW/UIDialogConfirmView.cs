/*
 * Caches the parts of a yes/no confirmation dialog from the holder's UIItemReference. These are
 * the panel sprite, the title and description labels, the yes, no and close buttons with their
 * labels, and a backdrop sprite.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogConfirmView : SolneZa.UIBaseView
	{
		public UISprite DialogPanel;
		public UILabel Title;
		public UILabel LabelDesc;
		/// <summary>
		/// Button captions are separate UILabel fields next to each button, and btnClose has no
		/// label field.
		/// </summary>
		public UIButton btnYes;
		public UILabel LabelBtnYes;
		public UIButton btnNo;
		public UILabel LabelBtnNo;
		public UIButton btnClose;
		public UISprite Backdrop;

		public UIDialogConfirmView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			DialogPanel = itemReference.GetItem<UISprite>( "DialogPanel");
			Title = itemReference.GetItem<UILabel>( "Title");
			LabelDesc = itemReference.GetItem<UILabel>( "LabelDesc");
			btnYes = itemReference.GetItem<UIButton>( "btnYes");
			LabelBtnYes = itemReference.GetItem<UILabel>( "LabelBtnYes");
			btnNo = itemReference.GetItem<UIButton>( "btnNo");
			LabelBtnNo = itemReference.GetItem<UILabel>( "LabelBtnNo");
			btnClose = itemReference.GetItem<UIButton>( "btnClose");
			Backdrop = itemReference.GetItem<UISprite>( "Backdrop");
		}
	}
}
