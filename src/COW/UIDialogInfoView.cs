/*
 * Caches an info dialog's widgets from the holder's UIItemReference: a backdrop, a textured panel,
 * a title, an icon sprite, a description, and a single OK button with its label.
 */
using UnityEngine;

namespace COW
{
	/// <summary>
	/// Declared without an access modifier, so the class is internal to its assembly.
	/// </summary>
	class UIDialogInfoView: SolneZa.UIBaseView
	{
		public UISprite Backdrop;
		public UITexture DialogPanel;
		public UILabel Title;
		public UISprite SpriteIcon;
		public UILabel LabelDesc;
		public UIButton btnOK;
		public UILabel LabelBtnOK;

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		Backdrop = itemReference.GetItem<UISprite>( "Backdrop");
		DialogPanel = itemReference.GetItem<UITexture>( "DialogPanel");
		Title = itemReference.GetItem<UILabel>( "Title");
		SpriteIcon = itemReference.GetItem<UISprite>( "SpriteIcon");
		LabelDesc = itemReference.GetItem<UILabel>( "LabelDesc");
		btnOK = itemReference.GetItem<UIButton>( "btnOK");
		LabelBtnOK = itemReference.GetItem<UILabel>( "LabelBtnOK");
		}
	}
}
