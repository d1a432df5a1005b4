/*
 * Caches two groups of widgets from the holder's UIItemReference. The respawn group has a
 * background sprite, a text label and a count label, and the gameover group has its own count
 * label. Each group's root GameObject is stored too.
 */
using SolneZa;

namespace COW
{
	public class HudCountDownView : UIBaseView
	{
		public UnityEngine.GameObject respawn;
		public UISprite respawn_bg;
		public UILabel respawn_label;
		public UILabel respawn_count;
		public UnityEngine.GameObject gameover;
		public UILabel gameover_count;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			respawn = reference.GetItem<UnityEngine.GameObject>("respawn");
			respawn_bg = reference.GetItem<UISprite>("respawn_bg");
			respawn_label = reference.GetItem<UILabel>("respawn_label");
			respawn_count = reference.GetItem<UILabel>("respawn_count");
			gameover = reference.GetItem<UnityEngine.GameObject>("gameover");
			gameover_count = reference.GetItem<UILabel>("gameover_count");
		}
	}
}
