/*
 * Caches three UIHudKillNotificationItem components keyed Item1 to Item3 from the holder's
 * UIItemReference, held as three separate fields.
 */
using UnityEngine;

namespace COW
{
	class UIHudKillNotificationView : SolneZa.UIBaseView
	{
		public UIHudKillNotificationItem Item1, Item2, Item3;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Item1 = itemReference.GetItem<UIHudKillNotificationItem>( "Item1");
			Item2 = itemReference.GetItem<UIHudKillNotificationItem>( "Item2");
			Item3 = itemReference.GetItem<UIHudKillNotificationItem>( "Item3");
		}
	}
}
