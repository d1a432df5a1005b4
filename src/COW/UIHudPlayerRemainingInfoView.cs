/*
 * Resolves two UILabels, RemainingCountText and KillCountText, from the holder's UIItemReference,
 * so any count shown through them is set as label text.
 */
using UnityEngine;

namespace COW
{
	class UIHudPlayerRemainingInfoView : SolneZa.UIBaseView
	{
		public UILabel RemainingCountText;
		public UILabel KillCountText;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			RemainingCountText = itemReference.GetItem<UILabel>( "RemainingCountText");
			KillCountText = itemReference.GetItem<UILabel>( "KillCountText");
		}
	}
}
