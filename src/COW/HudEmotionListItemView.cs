/*
 * Fetches a text label and two background sprites by key from the holder's UIItemReference and
 * stores them in public fields.
 */
using SolneZa;

namespace COW
{
	public class HudEmotionListItemView : UIBaseView
	{
		public UILabel LabelChattingTxt;
		public UISprite Bg_00;
		public UISprite Bg_01;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			LabelChattingTxt = reference.GetItem<UILabel>("LabelChattingTxt");
			Bg_00 = reference.GetItem<UISprite>("Bg_00");
			Bg_01 = reference.GetItem<UISprite>("Bg_01");
		}
	}
}
