/*
 * Resolves one UIPanel, CutSceneMask, from the holder's UIItemReference during OnInit and keeps it
 * in a public field.
 */
using UnityEngine;

namespace COW
{
	public class UICutSceneView : SolneZa.UIBaseView
	{
		public UIPanel CutSceneMask;

		public UICutSceneView ()
		{
		}
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			CutSceneMask = itemReference.GetItem<UIPanel>( "CutSceneMask");
		}
	}
}
