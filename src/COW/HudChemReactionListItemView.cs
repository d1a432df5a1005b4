/*
 * Caches an entry's icon, its name label and its enabled, disabled and selected background
 * sprites. Each is fetched by string key from the UIItemReference component on the holder
 * Transform.
 */
using SolneZa;

namespace COW
{
	public class HudChemReactionListItemView : UIBaseView
	{
		public UISprite icon;
		public UISprite BgDisable;
		public UILabel LabelName;
		public UISprite BgEnable;
		public UISprite BgSelected;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			icon = reference.GetItem<UISprite>("icon");
			BgDisable = reference.GetItem<UISprite>("BgDisable");
			LabelName = reference.GetItem<UILabel>("LabelName");
			BgEnable = reference.GetItem<UISprite>("BgEnable");
			BgSelected = reference.GetItem<UISprite>("BgSelected");
		}
	}
}
