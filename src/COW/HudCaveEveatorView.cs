/*
 * Resolves two buttons, a window title label, a scroll view and a grid from the holder's
 * UIItemReference. Each GetItem call uses the field's own name as its key, so the keys registered
 * on the reference must match these strings exactly.
 */
using SolneZa;

namespace COW
{
	public class HudCaveEveatorView : UIBaseView
	{
		public UIButton BtnGo;
		public UILabel LabelWindowName;
		public UIScrollView ItemListScrollView;
		public UIGrid Grid;
		public UIButton BtnExit;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			BtnGo = reference.GetItem<UIButton>("BtnGo");
			LabelWindowName = reference.GetItem<UILabel>("LabelWindowName");
			ItemListScrollView = reference.GetItem<UIScrollView>("ItemListScrollView");
			Grid = reference.GetItem<UIGrid>("Grid");
			BtnExit = reference.GetItem<UIButton>("BtnExit");
		}
	}
}
