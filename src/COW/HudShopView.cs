using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Gathers the shop window's fields. They cover a 3D model group, an item info panel with
    /// title, amount, icon, detail and two plus-info label pairs, a sell price group, inventory and
    /// item-info toggles, money and purchase buttons, the scrolling item grid, and six category
    /// toggles. A house-upgrade section follows, with building choice, per-room unlock buttons for
    /// the house and the barn, and a purchase-unlock group. OnInit resolves every field by string
    /// key from the holder's UIItemReference, so fields are unassigned by this class until it runs.
    /// </summary>
    public class HudShopView : UIBaseView
    {
        /// <summary>
        /// 3D model group, container and item model objects, each bound by its own key.
        /// </summary>
        public GameObject group3DModel;
        public GameObject modelContainer;
        public GameObject itemModel;

        public UIPanel container;

        public UIPanel infoGroupPanel;

        public UILabel itemTitleLabel;

        public UILabel itemAmountLabel;

        public UITexture itemIconTexture;

        public GameObject itemDetailInfoGroup;

        public UILabel itemDetailTitleLabel;

        public UILabel itemDetailLabel;

        /// <summary>
        /// Two plus-info label pairs, distinguished only by the 2 suffix, each bound independently.
        /// </summary>
        public UILabel itemPlusInfoLabel;

        public UILabel itemPlusInfoTitleLabel;

        public UILabel itemPlusInfoLabel2;

        public UILabel itemPlusInfoTitleLabel2;


        public GameObject sellPriceGroup;

        public UILabel itemPriceLabel;

        public UISprite iconCoin;

        /// <summary>
        /// RightRadioGroup and floorChoosen are UIGeneralChoosen components, fetched by key like
        /// the NGUI ones.
        /// </summary>
        public UIGeneralChoosen RightRadioGroup;

        /// <summary>
        /// The inventory and item-info controls are UIToggles, each with its own label.
        /// </summary>
        public UIToggle BtnToggleInventory;

        public UILabel btnToggleInventoryLabel;

        public UIToggle BtnToggleItemInfo;

        public UILabel btnToggleItemInfoLabel;

        public UILabel LabelMyMoney;

        public UIButton BtnPurchase;

        /// <summary>
        /// BtnPurchase and BtnPurchase5 are two distinct buttons.
        /// </summary>
        public UIButton BtnPurchase5;

        /// <summary>
        /// The item list scroll bar is a UISlider with a 0 to 1 value, next to the scroll view and
        /// its UIGrid.
        /// </summary>
        public UISlider ItemListScrollBar;

        public UIScrollView ItemListScrollView;

        public UIGrid Grid;

        public UIButton btnClose;

        /// <summary>
        /// There are six category toggles, one field per category, from categoryBtn_seed to
        /// categoryBtn_houseUpgrade.
        /// </summary>
        public UIToggle categoryBtn_seed;

        public UIToggle categoryBtn_resource;

        public UIToggle categoryBtn_furniture;

        public UIToggle categoryBtn_houseavatar;

        public UIToggle categoryBtn_animal;

        public UIToggle categoryBtn_houseUpgrade;

        /// <summary>
        /// House-upgrade section: a group object and a building choice group with separate buttons
        /// for my house and the barn.
        /// </summary>
        public GameObject houseUpgradeGroup;

        public GameObject buildingChoosenGroup;
        public UIButton btnMyHouse;
        public UIButton btnBarn;

        /// <summary>
        /// My-house room selection: a back button, the floor chooser, four unlock buttons
        /// (btnUnLock0 to btnUnLock3), a tip object and a selected-room arrow.
        /// </summary>
        public UIButton BtnBackToHouseChoose;
        public GameObject roomSelectionGroup_myhouse;
        public UIGeneralChoosen floorChoosen;
        public UIButton btnUnLock0;
        public UIButton btnUnLock1;
        public UIButton btnUnLock2;
        public UIButton btnUnLock3;
        /// <summary>
        /// Written as UnityEngine.GameObject, which is the same type as the GameObject used
        /// elsewhere in this class.
        /// </summary>
        public UnityEngine.GameObject unlockFloorFirstTip;
        public UISprite selectedRoomArrow;

        /// <summary>
        /// The barn has its own selection group with only two unlock buttons and its own arrow, so
        /// the house and barn button sets are not interchangeable.
        /// </summary>
        public GameObject roomSelectionGroup_barn;
        public UIButton btnUnLock0_barn;
        public UIButton btnUnLock1_barn;
        public UISprite selectedRoomArrow_barn;

        /// <summary>
        /// Purchase-unlock group: a price label and a button named BtnUnlockMyHouseRoom.
        /// </summary>
        public GameObject purchaseUnlockGroup;
        public UILabel unlockPriceLabel;
        public UIButton BtnUnlockMyHouseRoom;

        /// <summary>
        /// Each field is fetched with the type it is declared as. The blank lines in the body split
        /// the barn and purchase-unlock lookups from the rest, in declaration order.
        /// </summary>
        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            group3DModel = itemReference.GetItem<GameObject>("group3DModel");
            modelContainer = itemReference.GetItem<GameObject>("modelContainer");
            itemModel = itemReference.GetItem<GameObject>("itemModel");
            container = itemReference.GetItem<UIPanel>("container");
            infoGroupPanel = itemReference.GetItem<UIPanel>("infoGroupPanel");
            itemTitleLabel = itemReference.GetItem<UILabel>("itemTitleLabel");
            itemAmountLabel = itemReference.GetItem<UILabel>("itemAmountLabel");
            itemIconTexture = itemReference.GetItem<UITexture>("itemIconTexture");
            itemDetailInfoGroup = itemReference.GetItem<GameObject>("itemDetailInfoGroup");
            itemDetailTitleLabel = itemReference.GetItem<UILabel>("itemDetailTitleLabel");
            itemDetailLabel = itemReference.GetItem<UILabel>("itemDetailLabel");
            itemPlusInfoLabel = itemReference.GetItem<UILabel>("itemPlusInfoLabel");
            itemPlusInfoTitleLabel = itemReference.GetItem<UILabel>("itemPlusInfoTitleLabel");
            itemPlusInfoLabel2 = itemReference.GetItem<UILabel>("itemPlusInfoLabel2");
            itemPlusInfoTitleLabel2 = itemReference.GetItem<UILabel>("itemPlusInfoTitleLabel2");
            sellPriceGroup = itemReference.GetItem<GameObject>("sellPriceGroup");
            itemPriceLabel = itemReference.GetItem<UILabel>("itemPriceLabel");
            iconCoin = itemReference.GetItem<UISprite>("iconCoin");
            RightRadioGroup = itemReference.GetItem<UIGeneralChoosen>("RightRadioGroup");
            BtnToggleInventory = itemReference.GetItem<UIToggle>("BtnToggleInventory");
            btnToggleInventoryLabel = itemReference.GetItem<UILabel>("btnToggleInventoryLabel");
            BtnToggleItemInfo = itemReference.GetItem<UIToggle>("BtnToggleItemInfo");
            btnToggleItemInfoLabel = itemReference.GetItem<UILabel>("btnToggleItemInfoLabel");
            LabelMyMoney = itemReference.GetItem<UILabel>("LabelMyMoney");
            BtnPurchase = itemReference.GetItem<UIButton>("BtnPurchase");
            BtnPurchase5 = itemReference.GetItem<UIButton>("BtnPurchase5");
            ItemListScrollBar = itemReference.GetItem<UISlider>("ItemListScrollBar");
            ItemListScrollView = itemReference.GetItem<UIScrollView>("ItemListScrollView");
            Grid = itemReference.GetItem<UIGrid>("Grid");
            btnClose = itemReference.GetItem<UIButton>("btnClose");
            categoryBtn_seed = itemReference.GetItem<UIToggle>("categoryBtn_seed");
            categoryBtn_resource = itemReference.GetItem<UIToggle>("categoryBtn_resource");
            categoryBtn_furniture = itemReference.GetItem<UIToggle>("categoryBtn_furniture");
            categoryBtn_houseavatar = itemReference.GetItem<UIToggle>("categoryBtn_houseavatar");
            categoryBtn_animal = itemReference.GetItem<UIToggle>("categoryBtn_animal");
            categoryBtn_houseUpgrade = itemReference.GetItem<UIToggle>("categoryBtn_houseUpgrade");
            houseUpgradeGroup = itemReference.GetItem<GameObject>("houseUpgradeGroup");
            buildingChoosenGroup = itemReference.GetItem<GameObject>("buildingChoosenGroup");
            btnMyHouse = itemReference.GetItem<UIButton>("btnMyHouse");
            btnBarn = itemReference.GetItem<UIButton>("btnBarn");
            BtnBackToHouseChoose = itemReference.GetItem<UIButton>("BtnBackToHouseChoose");
            roomSelectionGroup_myhouse = itemReference.GetItem<GameObject>("roomSelectionGroup_myhouse");
            floorChoosen = itemReference.GetItem<UIGeneralChoosen>("floorChoosen");
            btnUnLock0 = itemReference.GetItem<UIButton>("btnUnLock0");
            btnUnLock1 = itemReference.GetItem<UIButton>("btnUnLock1");
            btnUnLock2 = itemReference.GetItem<UIButton>("btnUnLock2");
            btnUnLock3 = itemReference.GetItem<UIButton>("btnUnLock3");
            // The type argument is spelled UnityEngine.GameObject to match the field declaration.
            unlockFloorFirstTip = itemReference.GetItem<UnityEngine.GameObject>("unlockFloorFirstTip");
            selectedRoomArrow = itemReference.GetItem<UISprite>("selectedRoomArrow");

            roomSelectionGroup_barn = itemReference.GetItem<GameObject>("roomSelectionGroup_barn");
            btnUnLock0_barn = itemReference.GetItem<UIButton>("btnUnLock0_barn");
            btnUnLock1_barn = itemReference.GetItem<UIButton>("btnUnLock1_barn");
            selectedRoomArrow_barn = itemReference.GetItem<UISprite>("selectedRoomArrow_barn");

            purchaseUnlockGroup = itemReference.GetItem<GameObject>("purchaseUnlockGroup");
            unlockPriceLabel = itemReference.GetItem<UILabel>("unlockPriceLabel");
            // This is the last binding. A new field needs its own GetItem call here or it stays
            // unassigned.
            BtnUnlockMyHouseRoom = itemReference.GetItem<UIButton>("BtnUnlockMyHouseRoom");
        }
    }
}
