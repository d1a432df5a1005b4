/*
 * Resolves the single UIButton keyed BtnDrop from the holder's UIItemReference during OnInit.
 */
using UnityEngine;

namespace COW
{
	class UIHudDropView : SolneZa.UIBaseView
	{
		public UIButton BtnDrop;
		
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			BtnDrop = itemReference.GetItem<UIButton>( "BtnDrop");
		}
	}
}
