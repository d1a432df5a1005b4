/*
 * Caches a list entry's name label and three background sprites, for enabled, disabled and
 * selected states, by looking each up by name in the holder's UIItemReference component.
 */
using SolneZa;

namespace COW
{
	public class HudCaveElevatorListItemView : UIBaseView
	{
		public UILabel LabelName;
		public UISprite BgEnable;
		public UISprite BgDisable;
		public UISprite BgSelected;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			LabelName = reference.GetItem<UILabel>("LabelName");
			BgEnable = reference.GetItem<UISprite>("BgEnable");
			BgDisable = reference.GetItem<UISprite>("BgDisable");
			BgSelected = reference.GetItem<UISprite>("BgSelected");
		}
	}
}
