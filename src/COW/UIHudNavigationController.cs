/*
 * Shows a tutorial hint panel that drops in from above, and on close slides up before telling the
 * tutorial to continue.
 */
using UnityEngine;
using SolneZa;
using TsiU;
using DG.Tweening;
namespace COW
{
	public class UIHudNavigationController :UIBaseController
	{
		private HudNavigationView m_View = null;
		public UIHudNavigationController() :
			base()
		{
		}
		public static ResourceID GetResourceID() { return ResourceIDDef.UIHUD_NAVIGATION; }
		
		protected override void OnUIInit ()
		{
			base.OnUIInit ();
			m_View = CreateView<HudNavigationView> ();
			EventDelegate.Add (m_View.BtnClose.onClick, OnCloseClick);
		}
		
		protected override void OnUIOpen ()
		{
			base.OnUIOpen ();
		}
		protected override void OnUIDestory ()
		{
			base.OnUIDestory ();
		}

		/// <summary>
		/// Localises the text, snaps the group to y 1100 with a zero-length tween, then eases it
		/// down to 550 over 1.2 seconds with an elastic ease.
		/// </summary>
		public void showText(string txt)
		{
			m_View.infoLabel.text = LocManager.instance.DoLoc (txt);
			m_View.tutrialInfoGroup.transform.DOLocalMoveY (1100, 0);
			m_View.tutrialInfoGroup.transform.DOLocalMoveY (550, 1.2f).SetEase (Ease.OutElastic,0.2f);
		}
		
		private void OnCloseClick()
		{
			// INGAME_TUTORIAL_GetRespond fires only when the slide-out ends, so the next step starts after the
			// panel has left the screen.
			m_View.tutrialInfoGroup.transform.DOLocalMoveY (1300, 0.4f).OnComplete (onCloseTweenComplete);
		}	
		private void onCloseTweenComplete(){
			GameFacade.CurrentGameEventDispatcher ().DispatchEvent ((uint)EventID.INGAME_TUTORIAL_GetRespond);
		}
	}
}
