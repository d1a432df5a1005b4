/*
 * Binds the widgets of a HUD element: a panel, two progress bars, a button and three effect
 * objects. OnInit takes the UIItemReference component on the holder and fetches each widget by a
 * string key equal to its field name, storing it in a public field for other code to drive.
 */
using SolneZa;

namespace COW
{
	internal class HudBtnUltraView : UIBaseView
	{
		public UIPanel container;
		public UIProgressBar progressCoolDownPre;
		public UIProgressBar progressCoolDown;
		public UIButton btnSkill;
		public UnityEngine.GameObject readyEffect;
		public UnityEngine.GameObject activeEffect;
		public UnityEngine.GameObject readyEffectPoint;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			container = reference.GetItem<UIPanel>("container");
			progressCoolDownPre = reference.GetItem<UIProgressBar>("progressCoolDownPre");
			progressCoolDown = reference.GetItem<UIProgressBar>("progressCoolDown");
			btnSkill = reference.GetItem<UIButton>("btnSkill");
			readyEffect = reference.GetItem<UnityEngine.GameObject>("readyEffect");
			activeEffect = reference.GetItem<UnityEngine.GameObject>("activeEffect");
			readyEffectPoint = reference.GetItem<UnityEngine.GameObject>("readyEffectPoint");
		}
	}
}
