/*
 * Fetches the single UILabel keyed Name from the holder's UIItemReference during OnInit.
 */
using UnityEngine;

namespace COW
{
	class UIHudNameView : SolneZa.UIBaseView
	{
		public UILabel Name;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Name = itemReference.GetItem<UILabel>( "Name");
		}
	}
}
