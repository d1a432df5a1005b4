/*
 * Resolves one UILabel keyed Message from the holder's UIItemReference when OnInit runs.
 */
using UnityEngine;

namespace COW
{
	class UIHudPopupView : SolneZa.UIBaseView
	{
		public UILabel Message;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Message = itemReference.GetItem<UILabel>( "Message");
		}
	}
}
