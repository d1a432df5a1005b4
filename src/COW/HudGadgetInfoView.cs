/*
 * Caches a health progress bar and three labels, for the HP number, the damage number and the heal
 * number. Each is looked up by key in the holder's UIItemReference.
 */
using SolneZa;

namespace COW
{
	public class HudGadgetInfoView : UIBaseView
	{
		public UIProgressBar barHP;
		public UILabel hpNumber;
		public UILabel damageNumber;
		public UILabel healNumber;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			barHP = reference.GetItem<UIProgressBar>("barHP");
			hpNumber = reference.GetItem<UILabel>("hpNumber");
			damageNumber = reference.GetItem<UILabel>("damageNumber");
			healNumber = reference.GetItem<UILabel>("healNumber");
		}
	}
}
