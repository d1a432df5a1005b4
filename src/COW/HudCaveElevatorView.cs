/*
 * Resolves the buttons, scroll view and grid of a list window from the holder's UIItemReference
 * during OnInit. Each is stored under a public field whose name matches its lookup key.
 */
using SolneZa;

namespace COW
{
	public class HudCaveElevatorView : UIBaseView
	{
		public UIButton BtnGo;
		public UIButton BtnExit;
		public UIScrollView ItemListScrollView;
		public UIGrid Grid;
		public UIButton BtnClose;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			BtnGo = reference.GetItem<UIButton>("BtnGo");
			BtnExit = reference.GetItem<UIButton>("BtnExit");
			ItemListScrollView = reference.GetItem<UIScrollView>("ItemListScrollView");
			Grid = reference.GetItem<UIGrid>("Grid");
			BtnClose = reference.GetItem<UIButton>("BtnClose");
		}
	}
}
