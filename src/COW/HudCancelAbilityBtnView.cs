/*
 * Caches a panel, a button and two effect objects from the holder's UIItemReference. Each is
 * fetched by a string key equal to its field name, so other code can reach them through public
 * fields.
 */
using SolneZa;

namespace COW
{
	internal class HudCancelAbilityBtnView : UIBaseView
	{
		public UIPanel container;
		public UIButton btn;
		public UnityEngine.GameObject readyEffect;
		public UnityEngine.GameObject activeEffect;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			container = reference.GetItem<UIPanel>("container");
			btn = reference.GetItem<UIButton>("btn");
			readyEffect = reference.GetItem<UnityEngine.GameObject>("readyEffect");
			activeEffect = reference.GetItem<UnityEngine.GameObject>("activeEffect");
		}
	}
}
