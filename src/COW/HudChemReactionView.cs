/*
 * Collects the widgets of a larger window into public fields. These are 3D model objects, a target
 * texture and title, money labels, a tip block, three inventory slots, two sets of extra-info
 * labels and icons, action buttons, a count label with add and reduce buttons, and a scrollable
 * grid. OnInit reads the UIItemReference component from the holder and fetches every widget by a
 * string key equal to its field name. The fields only hold references: no values are set and no
 * events are bound here.
 */
using SolneZa;

namespace COW
{
	public class HudChemReactionView : UIBaseView
	{
		public UnityEngine.GameObject group3DModel;
		public UnityEngine.GameObject modelContainer;
		public UnityEngine.GameObject itemModel;
		public UITexture targetItemGraphic;
		public UILabel TargetNameTitle;
		public UILabel LabelNeedMoney;
		public UILabel LabelMyMoney;
		public UITipTextItem tipItem;
		public UILabel tipTitleName;
		public UILabel labelName;
		public UISprite tipBg;
		/// <summary>
		/// Three slot instances, indexed 0 to 2, each looked up by its own key rather than built in
		/// a loop.
		/// </summary>
		public UIInventorySlot slotInst0;
		public UIInventorySlot slotInst1;
		public UIInventorySlot slotInst2;
		public UILabel itemPlusInfoTitleLabel;
		public UILabel itemPlusInfoLabel;
		public UILabel LabelDetail;
		/// <summary>
		/// A second title and text label pair, fetched under keys separate from the first pair.
		/// </summary>
		public UILabel itemPlusInfoTitle2Label;
		public UILabel itemPlusInfo2Label;
		public UnityEngine.GameObject iconItemPlus2;
		public UnityEngine.GameObject iconItemPlus;
		public UIButton BtnStart;
		public UIButton BtnExit;
		public UIButton BtnClose;
		public UILabel MakeCountLabel;
		public UIButton BtnAdd;
		public UIButton BtnReduce;
		public UIScrollView ItemListScrollView;
		public UIGrid Grid;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			// GetComponent is called once, and the same reference serves all 29 lookups below.
			var reference = holder.GetComponent<UIItemReference>();
			group3DModel = reference.GetItem<UnityEngine.GameObject>("group3DModel");
			modelContainer = reference.GetItem<UnityEngine.GameObject>("modelContainer");
			itemModel = reference.GetItem<UnityEngine.GameObject>("itemModel");
			targetItemGraphic = reference.GetItem<UITexture>("targetItemGraphic");
			TargetNameTitle = reference.GetItem<UILabel>("TargetNameTitle");
			LabelNeedMoney = reference.GetItem<UILabel>("LabelNeedMoney");
			LabelMyMoney = reference.GetItem<UILabel>("LabelMyMoney");
			tipItem = reference.GetItem<UITipTextItem>("tipItem");
			tipTitleName = reference.GetItem<UILabel>("tipTitleName");
			labelName = reference.GetItem<UILabel>("labelName");
			tipBg = reference.GetItem<UISprite>("tipBg");
			slotInst0 = reference.GetItem<UIInventorySlot>("slotInst0");
			slotInst1 = reference.GetItem<UIInventorySlot>("slotInst1");
			slotInst2 = reference.GetItem<UIInventorySlot>("slotInst2");
			itemPlusInfoTitleLabel = reference.GetItem<UILabel>("itemPlusInfoTitleLabel");
			itemPlusInfoLabel = reference.GetItem<UILabel>("itemPlusInfoLabel");
			LabelDetail = reference.GetItem<UILabel>("LabelDetail");
			itemPlusInfoTitle2Label = reference.GetItem<UILabel>("itemPlusInfoTitle2Label");
			itemPlusInfo2Label = reference.GetItem<UILabel>("itemPlusInfo2Label");
			iconItemPlus2 = reference.GetItem<UnityEngine.GameObject>("iconItemPlus2");
			iconItemPlus = reference.GetItem<UnityEngine.GameObject>("iconItemPlus");
			BtnStart = reference.GetItem<UIButton>("BtnStart");
			BtnExit = reference.GetItem<UIButton>("BtnExit");
			BtnClose = reference.GetItem<UIButton>("BtnClose");
			MakeCountLabel = reference.GetItem<UILabel>("MakeCountLabel");
			BtnAdd = reference.GetItem<UIButton>("BtnAdd");
			BtnReduce = reference.GetItem<UIButton>("BtnReduce");
			ItemListScrollView = reference.GetItem<UIScrollView>("ItemListScrollView");
			Grid = reference.GetItem<UIGrid>("Grid");
		}
	}
}
