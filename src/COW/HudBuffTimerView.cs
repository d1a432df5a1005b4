/*
 * Fetches the progress bar keyed "progressBar" from the holder's UIItemReference into a public
 * field.
 */
using SolneZa;

namespace COW
{
	internal class HudBuffTimerView : UIBaseView
	{
		public UIProgressBar progressBar;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			progressBar = reference.GetItem<UIProgressBar>("progressBar");
		}
	}
}
