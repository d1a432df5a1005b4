/*
 * Caches an inventory window's widgets: a group panel, a selection frame, a slot instance, a
 * shop-mode group with sell-one and sell-all buttons, an inventory-mode group, a close button, a
 * money label, and sort and split buttons. OnInit fetches each from the holder's UIItemReference
 * by a key equal to its field name.
 */
using SolneZa;

namespace COW
{
	public class HudFullInventoryView : UIBaseView
	{
		public UIPanel groupPanel;
		public UISprite selectedFrame;
		public UIInventorySlot slotInst;
		public UnityEngine.GameObject shopModeGroup;
		public UIButton BtnSellOne;
		public UIButton BtnSellAll;
		public UnityEngine.GameObject inventoryModeGroup;
		public UIButton BtnClose;
		public UILabel LabelMyMoney;
		public UIButton BtnSort;
		public UIButton BtnSplitOne;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			// All eleven lookups share this one reference.
			var reference = holder.GetComponent<UIItemReference>();
			groupPanel = reference.GetItem<UIPanel>("groupPanel");
			selectedFrame = reference.GetItem<UISprite>("selectedFrame");
			slotInst = reference.GetItem<UIInventorySlot>("slotInst");
			shopModeGroup = reference.GetItem<UnityEngine.GameObject>("shopModeGroup");
			BtnSellOne = reference.GetItem<UIButton>("BtnSellOne");
			BtnSellAll = reference.GetItem<UIButton>("BtnSellAll");
			inventoryModeGroup = reference.GetItem<UnityEngine.GameObject>("inventoryModeGroup");
			BtnClose = reference.GetItem<UIButton>("BtnClose");
			LabelMyMoney = reference.GetItem<UILabel>("LabelMyMoney");
			BtnSort = reference.GetItem<UIButton>("BtnSort");
			BtnSplitOne = reference.GetItem<UIButton>("BtnSplitOne");
		}
	}
}
