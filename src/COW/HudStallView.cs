/*
 * Gathers the stall window's fields. They cover a 3D model group, a setup panel with money label
 * and setup and leave buttons, a single stall slot with its group, a sold-out panel, and price,
 * purchase, take-back and close buttons. An item info panel with plus-info and level labels, a
 * sell price group, a message board with input, text list and history label, and a stop-stall
 * button complete the set. OnInit resolves all of them by string key from the holder's
 * UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudStallView : UIBaseView
    {
        public GameObject group3DModel;
        public GameObject modelContainer;
        public GameObject itemModel;
        
        /// <summary>
        /// Setup panel with its money label and the setup and leave buttons.
        /// </summary>
        public UIPanel setupContainer;
        public UILabel setupMoneyLabel;
        public UIButton BtnSetup;
        public UIButton BtnLeave;

        public UIPanel shopGroupPanel;

        /// <summary>
        /// A single UIStallItemSlot and its group object, not a list of slots.
        /// </summary>
        public GameObject stallSlotInstGroup;

        public UIStallItemSlot stallSlotInst;

        public UIPanel soldoutContainer;

        public UISprite selectedFrame;

        public UILabel LabelMyMoney;        

        public UIButton BtnPurchase;

        /// <summary>
        /// Price decrease and increase are two separate buttons.
        /// </summary>
        public UIButton BtnSetPriceDecrease;

        public UIButton BtnSetPriceIncrease;

        public UIButton BtnTakeBack;

        public UIButton btnClose;

        public UIButton BtnModifyTitle;

        public UILabel shopTitleLabel;

        public UIPanel detailAndMsgContainer;

        /// <summary>
        /// This BtnToggleInventory is a UIButton, whereas the shop view's field of the same name is
        /// a UIToggle, so code shared between the two views cannot treat them alike.
        /// </summary>
        public UIButton BtnToggleInventory;
        public UILabel btnToggleInventoryLabel;

        public UIPanel itemInfoGroupPanel;

        public UITexture itemIconTexture;
        public UILabel itemTitleLabel;
        public UILabel itemAmountLabel;

        public GameObject itemDetailInfoGroup;

        /// <summary>
        /// Plus-info label pairs, plus a level title and a level list label.
        /// </summary>
        public UILabel itemPlusInfoLabel;
        public UILabel itemPlusInfoTitleLabel;
        public UILabel itemPlusInfoLabel2;
        public UILabel itemPlusInfoTitleLabel2;
        public UILabel itemLevelTitleLabel;
        public UILabel itemLevelListLabel;

        public GameObject sellPriceGroup;

        public UILabel itemPriceLabel;

        public UISprite iconCoin;

        /// <summary>
        /// Message board: an input, the BtnLeaveMsg button and msgLabel.
        /// </summary>
        public GameObject msgBoardGroup;

        public UIInput msgInput;
        public UIButton BtnLeaveMsg;
        public UILabel msgLabel;

        /// <summary>
        /// The chat area is an NGUI UITextList, which keeps and shows added lines, alongside a
        /// separate history label.
        /// </summary>
        public UITextList chatAreaTextList;

        public UILabel msgHistoryLabel;

        public UIButton BtnDelMsg;

        /// <summary>
        /// BtnLeaveMsg_small is a second leave-message button, bound by its own key.
        /// </summary>
        public UIButton BtnLeaveMsg_small;

        /// <summary>
        /// The stop-stall button has its own label field, so its text can be set apart from the
        /// button.
        /// </summary>
        public UIButton BtnStopStall;
        public UILabel btnStopStallLabel;

        /// <summary>
        /// Reads the holder's UIItemReference once, then fetches each field with its declared type
        /// and a key equal to its name.
        /// </summary>
        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            group3DModel = itemReference.GetItem<GameObject>("group3DModel");
            modelContainer = itemReference.GetItem<GameObject>("modelContainer");
            itemModel = itemReference.GetItem<GameObject>("itemModel");
            setupContainer = itemReference.GetItem<UIPanel>("setupContainer");
            setupMoneyLabel = itemReference.GetItem<UILabel>("setupMoneyLabel");
            BtnSetup = itemReference.GetItem<UIButton>("BtnSetup");
            BtnLeave = itemReference.GetItem<UIButton>("BtnLeave");
            shopGroupPanel = itemReference.GetItem<UIPanel>("shopGroupPanel");
            stallSlotInstGroup = itemReference.GetItem<GameObject>("stallSlotInstGroup");
            // stallSlotInst is requested as UIStallItemSlot, so the registered entry must carry
            // that component.
            stallSlotInst = itemReference.GetItem<UIStallItemSlot>("stallSlotInst");
            soldoutContainer = itemReference.GetItem<UIPanel>("soldoutContainer");
            selectedFrame = itemReference.GetItem<UISprite>("selectedFrame");
            LabelMyMoney = itemReference.GetItem<UILabel>("LabelMyMoney");
            BtnPurchase = itemReference.GetItem<UIButton>("BtnPurchase");
            BtnSetPriceDecrease = itemReference.GetItem<UIButton>("BtnSetPriceDecrease");
            BtnSetPriceIncrease = itemReference.GetItem<UIButton>("BtnSetPriceIncrease");
            BtnTakeBack = itemReference.GetItem<UIButton>("BtnTakeBack");
            btnClose = itemReference.GetItem<UIButton>("btnClose");
            BtnModifyTitle = itemReference.GetItem<UIButton>("BtnModifyTitle");
            shopTitleLabel = itemReference.GetItem<UILabel>("shopTitleLabel");
            detailAndMsgContainer = itemReference.GetItem<UIPanel>("detailAndMsgContainer");
            BtnToggleInventory = itemReference.GetItem<UIButton>("BtnToggleInventory");
            btnToggleInventoryLabel = itemReference.GetItem<UILabel>("btnToggleInventoryLabel");
            itemInfoGroupPanel = itemReference.GetItem<UIPanel>("itemInfoGroupPanel");
            itemIconTexture = itemReference.GetItem<UITexture>("itemIconTexture");
            itemTitleLabel = itemReference.GetItem<UILabel>("itemTitleLabel");
            itemAmountLabel = itemReference.GetItem<UILabel>("itemAmountLabel");
            itemDetailInfoGroup = itemReference.GetItem<GameObject>("itemDetailInfoGroup");
            itemPlusInfoLabel = itemReference.GetItem<UILabel>("itemPlusInfoLabel");
            itemPlusInfoTitleLabel = itemReference.GetItem<UILabel>("itemPlusInfoTitleLabel");
            itemPlusInfoLabel2 = itemReference.GetItem<UILabel>("itemPlusInfoLabel2");
            itemPlusInfoTitleLabel2 = itemReference.GetItem<UILabel>("itemPlusInfoTitleLabel2");
            itemLevelTitleLabel = itemReference.GetItem<UILabel>("itemLevelTitleLabel");
            itemLevelListLabel = itemReference.GetItem<UILabel>("itemLevelListLabel");
            sellPriceGroup = itemReference.GetItem<GameObject>("sellPriceGroup");
            itemPriceLabel = itemReference.GetItem<UILabel>("itemPriceLabel");
            iconCoin = itemReference.GetItem<UISprite>("iconCoin");
            msgBoardGroup = itemReference.GetItem<GameObject>("msgBoardGroup");
            msgInput = itemReference.GetItem<UIInput>("msgInput");
            BtnLeaveMsg = itemReference.GetItem<UIButton>("BtnLeaveMsg");
            msgLabel = itemReference.GetItem<UILabel>("msgLabel");
            chatAreaTextList = itemReference.GetItem<UITextList>("chatAreaTextList");
            msgHistoryLabel = itemReference.GetItem<UILabel>("msgHistoryLabel");
            BtnDelMsg = itemReference.GetItem<UIButton>("BtnDelMsg");
            BtnLeaveMsg_small = itemReference.GetItem<UIButton>("BtnLeaveMsg_small");
            BtnStopStall = itemReference.GetItem<UIButton>("BtnStopStall");
            // This is the last binding. A new field needs its own GetItem call here or it stays
            // unassigned.
            btnStopStallLabel = itemReference.GetItem<UILabel>("btnStopStallLabel");
        }
    }
}
