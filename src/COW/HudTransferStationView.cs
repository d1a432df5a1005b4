/*
 * Collects a transfer-station window's widgets from the holder's UIItemReference: go, exit and
 * close buttons, two labels, a scroll view with its grid, and a detail background sprite.
 */
using UnityEngine;

namespace COW
{
	public class HudTransferStationView : SolneZa.UIBaseView
	{
		public UIButton BtnGo;
		public UIButton BtnExit;
		public UILabel LabelWindowName;
		public UILabel ItemNameLabel;

		// UI scroll item
		public UIScrollView ItemListScrollView;
		/// <summary>
		/// The key "Grid" is also used by the task board view. Each view calls GetComponent on its
		/// own holder, so each view reads its own entry.
		/// </summary>
		public UIGrid Grid;
		public UISprite detailInfoBg;

		// close
		public UIButton BtnClose;

		public HudTransferStationView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			BtnGo = itemReference.GetItem<UIButton>( "BtnGo");
			BtnExit = itemReference.GetItem<UIButton>( "BtnExit");
			LabelWindowName = itemReference.GetItem<UILabel>( "LabelWindowName");
			ItemNameLabel = itemReference.GetItem<UILabel>( "ItemNameLabel");

			// UI scroll item
			ItemListScrollView = itemReference.GetItem<UIScrollView>( "ItemListScrollView");
			Grid = itemReference.GetItem<UIGrid>( "Grid");
			detailInfoBg = itemReference.GetItem<UISprite>( "detailInfoBg");

			// close
			BtnClose = itemReference.GetItem<UIButton>( "BtnClose");
		}
	}
}
