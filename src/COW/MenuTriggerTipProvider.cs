/*
 * Tip source for a MenuTrigger that is valid for every tip type and places the tip at the
 * trigger's position projected through the local camera.
 */
using UnityEngine;
using Winter;
namespace COW
{
	public class MenuTriggerTipProvider : ITipInfoProvider_Common
	{
		private MenuTrigger ownerMenuTrigger;

		public MenuTriggerTipProvider(MenuTrigger menuTrigger)
		{
			this.ownerMenuTrigger = menuTrigger;
		}

		public bool TipIsValid(ETipType tipType)
		{
			return true;
		}

		public Vector3 GetScreenSpacePosition(ETipType tipType)
		{
			FollowCamera observerCam = GameFacade.GetLocalCamera();
			return observerCam.WorldToScreenPoint(ownerMenuTrigger.Position);
		}
	}
}
