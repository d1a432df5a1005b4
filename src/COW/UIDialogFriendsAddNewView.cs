/*
 * Binds the widgets of a friend search dialog from the holder's UIItemReference. These are a
 * backdrop, a textured panel, a title, a close button, a search input, a search icon button, and a
 * scroll view with its panel and grid.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogFriendsAddNewView : SolneZa.UIBaseView
	{
		public UISprite Backdrop;
		public UITexture DialogPanel;
		public UILabel Title;
		public UIButton BtnClose;
		public UIInput InputSearch;
		public UILabel LabelInner;
		/// <summary>
		/// The entry keyed SpriteSearchIcon is requested as a UIButton, not as a UISprite.
		/// </summary>
		public UIButton SpriteSearchIcon;
		/// <summary>
		/// The scroll view, its UIPanel and the grid are fetched as three separately keyed entries.
		/// </summary>
		public UIScrollView ScrollViewGM;
		public UIPanel ScrollViewPanel;
		public UIGrid GridGM;

		public UIDialogFriendsAddNewView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		Backdrop = itemReference.GetItem<UISprite>( "Backdrop");
		DialogPanel = itemReference.GetItem<UITexture>( "DialogPanel");
		Title = itemReference.GetItem<UILabel>( "Title");
		BtnClose = itemReference.GetItem<UIButton>( "BtnClose");
		InputSearch = itemReference.GetItem<UIInput>( "InputSearch");
		LabelInner = itemReference.GetItem<UILabel>( "LabelInner");
		SpriteSearchIcon = itemReference.GetItem<UIButton>( "SpriteSearchIcon");
		ScrollViewGM = itemReference.GetItem<UIScrollView>( "ScrollViewGM");
		ScrollViewPanel = itemReference.GetItem<UIPanel>( "ScrollViewPanel");
		GridGM = itemReference.GetItem<UIGrid>( "GridGM");
		}
	}
}
