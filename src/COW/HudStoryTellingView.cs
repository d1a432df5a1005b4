/*
 * Fetches a group widget, a TextFxNGUI label and a close button by string key from the holder's
 * UIItemReference, and stores them in public fields.
 */
using UnityEngine;
using TextFx;

namespace COW
{
	public class HudStoryTellingView : SolneZa.UIBaseView
	{
		public UIWidget tutrialInfoGroup;
		public TextFxNGUI infoLabel;

		public UIButton BtnClose;

		public HudStoryTellingView ()
		{
		}

		/// <summary>
		/// Each key must equal the entry's name on the holder's UIItemReference, spelled exactly as
		/// written here.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			tutrialInfoGroup = itemReference.GetItem<UIWidget>( "tutrialInfoGroup");
			infoLabel = itemReference.GetItem<TextFxNGUI>( "infoLabel");

			BtnClose = itemReference.GetItem<UIButton>( "BtnClose");
		}
	}
}
