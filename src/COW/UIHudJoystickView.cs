/*
 * Resolves the joystick HUD's UIPanel and two Transforms, Joystick and JoystickBG, by key from the
 * holder's UIItemReference.
 */
using UnityEngine;

namespace COW
{
	class UIHudJoystickView : SolneZa.UIBaseView
	{
		/// <summary>
		/// MainWidget is typed as a UIPanel, not as a UIWidget.
		/// </summary>
		public UIPanel MainWidget;
		public Transform Joystick, JoystickBG;

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			MainWidget = itemReference.GetItem<UIPanel>( "MainWidget");
			Joystick = itemReference.GetItem<Transform>( "Joystick");
			JoystickBG = itemReference.GetItem<Transform>( "JoystickBG");
		}
	}
}
