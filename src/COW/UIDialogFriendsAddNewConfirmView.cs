/*
 * Gathers the widgets of a friend-add confirmation dialog by key from the holder's
 * UIItemReference. These are backdrop and panel sprites, a title, a message input with its inner
 * label, and add and cancel buttons.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogFriendsAddNewConfirmView : SolneZa.UIBaseView
	{
		public UISprite Backdrop;
		public UISprite DialogPanel;
		public UILabel Title;
		public UIInput inputMessage;
		public UILabel LabelInnerMessage;
		/// <summary>
		/// Only the cancel button has its own label field; BtnAdd is fetched without one.
		/// </summary>
		public UIButton BtnAdd;
		public UIButton BtnCancel;
		public UILabel LabelBtnCancel;

		public UIDialogFriendsAddNewConfirmView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		Backdrop = itemReference.GetItem<UISprite>( "Backdrop");
		DialogPanel = itemReference.GetItem<UISprite>( "DialogPanel");
		Title = itemReference.GetItem<UILabel>( "Title");
		inputMessage = itemReference.GetItem<UIInput>( "inputMessage");
		LabelInnerMessage = itemReference.GetItem<UILabel>( "LabelInnerMessage");
		BtnAdd = itemReference.GetItem<UIButton>( "BtnAdd");
		BtnCancel = itemReference.GetItem<UIButton>( "BtnCancel");
		LabelBtnCancel = itemReference.GetItem<UILabel>( "LabelBtnCancel");
		}
	}
}
