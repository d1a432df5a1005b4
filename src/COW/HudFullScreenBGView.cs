/*
 * Fetches a window background sprite and a background texture from the holder's UIItemReference
 * into public fields.
 */
using SolneZa;

namespace COW
{
	public class HudFullScreenBGView : UIBaseView
	{
		public UISprite windowBg;
		public UITexture bg;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			windowBg = reference.GetItem<UISprite>("windowBg");
			bg = reference.GetItem<UITexture>("bg");
		}
	}
}
