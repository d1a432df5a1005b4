/*
 * Caches the widgets of a transfer-station list row: a name label and three background sprites,
 * fetched by key from the holder's UIItemReference.
 */
using UnityEngine;

namespace COW
{
	public class HudTransferStationListItemView : SolneZa.UIBaseView
	{
		public UILabel LabelName;
		/// <summary>
		/// BgEnable, BgDisable and BgSelected are three separate sprites, each looked up under its
		/// own key.
		/// </summary>
		public UISprite BgEnable;
		public UISprite BgDisable;
		public UISprite BgSelected;

		public HudTransferStationListItemView ()
		{
		}
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			LabelName = itemReference.GetItem<UILabel>( "LabelName");
			BgEnable = itemReference.GetItem<UISprite>( "BgEnable");
			BgDisable = itemReference.GetItem<UISprite>( "BgDisable");
			BgSelected = itemReference.GetItem<UISprite>( "BgSelected");
		}

	}
}
