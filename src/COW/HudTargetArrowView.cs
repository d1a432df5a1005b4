/*
 * Resolves two Transforms, a 3D and a 2D arrow, by key from the holder's UIItemReference when
 * OnInit runs.
 */
using UnityEngine;

namespace COW
{
	class HudTargetArrowView : SolneZa.UIBaseView
	{
		public Transform Arrow3D;
		public Transform Arrow2D;

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			Arrow3D = itemReference.GetItem<Transform>( "Arrow3D");
			Arrow2D = itemReference.GetItem<Transform>( "Arrow2D");
		}
	}
}
