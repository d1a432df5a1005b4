/*
 * Looks up InfoContainer and a tips label from the holder's UIItemReference; InfoContainer is
 * fetched as a GameObject, not as a component.
 */
using UnityEngine;

namespace COW
{
	class UIHudSafeZoneInfoView : SolneZa.UIBaseView
	{
		public GameObject InfoContainer;
		public UILabel labelTips;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			InfoContainer = itemReference.GetItem<GameObject>( "InfoContainer");
			labelTips = itemReference.GetItem<UILabel>( "labelTips");
		}
	}
}
