using UnityEngine;

namespace COW
{
	/// <summary>
	/// View for the storage box: binds its selection frame and a single inventory slot from the
	/// holder's item reference.
	/// </summary>
	public class HudStorageBoxView : SolneZa.UIBaseView
	{
		public UISprite selectedFrame;
		public UIInventorySlot slotInst;

		public HudStorageBoxView ()
		{
		}

		/// <summary>
		/// Looks up each element by its string key on the holder's SolneZa.UIItemReference, so the
		/// keys must match the entries registered on that component.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			selectedFrame = itemReference.GetItem<UISprite>( "selectedFrame");
			slotInst = itemReference.GetItem<UIInventorySlot>( "slotInst");
		}
	}
}
