/*
 * Resolves a single UILabel keyed Time from the holder's UIItemReference during OnInit.
 */
using UnityEngine;

namespace COW
{
	class UIHudTimerView : SolneZa.UIBaseView
	{
		public UILabel Time;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Time = itemReference.GetItem<UILabel>( "Time");
		}
	}
}
