/*
 * Drives the shop panel. OnInit moves the 3D preview group under the NGUI root and records the
 * starting model and its layer. OnUIOpen routes the six category toggles to one handler, which
 * dispatches SHOP_CATEGORY_CHANGE when a different category turns on. RefreshCurrentItemInfo swaps
 * the preview model for the chosen item and fills in the name, description, effect or tool stats
 * and price, or clears the panel when given null. currentModel and currentModelLayer are shared
 * between these calls, so OnInit must run before any refresh.
 */
using SolneZa;
using UnityEngine;
using Winter;

namespace COW { 
    public class HudShopViewElement : HudShopView {

        public GameObject item3DModelGroup;

        protected override void OnInit(Transform holder) {
            base.OnInit(holder);

            // When the group is missing, nothing is recorded and currentModel stays null;
            // RefreshCurrentItemInfo needs it set, because it places each new model at
            // currentModel's position.
            item3DModelGroup = group3DModel;
            if (item3DModelGroup != null ) {
                GameObject uiRoot = NGUITools.GetRoot(item3DModelGroup.gameObject);
                // The group now sits under the UI root instead of under the holder, so it has to
                // be destroyed on its own in DestoryMe.
                item3DModelGroup.transform.parent = uiRoot.transform;

                currentModel = itemModel;
                // The layer is stored so each replacement model can be moved to it recursively.
                currentModelLayer = itemModel.layer;
            }
        }

        public void OnUIOpen() {
            // All six toggles share one handler, which tells them apart by comparing
            // UIToggle.current with each button.
            EventDelegate.Add(this.categoryBtn_seed.onChange, OnToggleCategoryChange);
            EventDelegate.Add(this.categoryBtn_resource.onChange, OnToggleCategoryChange);
            EventDelegate.Add(this.categoryBtn_furniture.onChange, OnToggleCategoryChange);
            EventDelegate.Add(this.categoryBtn_houseavatar.onChange, OnToggleCategoryChange);
            EventDelegate.Add(this.categoryBtn_houseUpgrade.onChange, OnToggleCategoryChange);
            EventDelegate.Add(this.categoryBtn_animal.onChange, OnToggleCategoryChange);
        }

        private GameObject currentModel;
        private int currentModelLayer;

        /// <summary>
        /// Both objects are destroyed explicitly, since the model group was moved out from under
        /// the holder and currentModel may be an instance created by RefreshCurrentItemInfo.
        /// </summary>
        public void DestoryMe() {
            GameObject.Destroy(currentModel);
            GameObject.Destroy(item3DModelGroup);
        }

        public void CleanDetailInfo() {
            itemTitleLabel.text = string.Empty;
            itemAmountLabel.text = string.Empty;
            itemDetailInfoGroup.SetActive(false);
            sellPriceGroup.SetActive(false);
        }

        private UIToggle _currentToggleBtn;
        /// <summary>
        /// Only the toggle being switched on is handled, and the switch-off events are ignored. The
        /// first toggle that turns on is only recorded, so SHOP_CATEGORY_CHANGE fires only when a
        /// different category becomes active.
        /// </summary>
        private void OnToggleCategoryChange() {

            if (UIToggle.current.value) {
                if (_currentToggleBtn == null) {
                    _currentToggleBtn = UIToggle.current;
                } else if (UIToggle.current != _currentToggleBtn) {

                    _currentToggleBtn = UIToggle.current;
                    // Starts as EShop_Plant, so a toggle that matches none of the buttons below is
                    // reported as the plant category.
                    EShopCategory toggleCategory = EShopCategory.EShop_Plant;
                    if (_currentToggleBtn == categoryBtn_seed) {
                        toggleCategory = EShopCategory.EShop_Plant;
                    } else if (_currentToggleBtn == categoryBtn_animal) {
                        toggleCategory = EShopCategory.EShop_Animal;
                    } else if (_currentToggleBtn == categoryBtn_furniture) {
                        toggleCategory = EShopCategory.EShop_Furniture;
                    }  else if (_currentToggleBtn == categoryBtn_houseavatar) {
                        toggleCategory = EShopCategory.EShop_HouseAvatar;
                    } else if (_currentToggleBtn == categoryBtn_houseUpgrade) {
                        toggleCategory = EShopCategory.EShop_HouseUpgrade;
                    } else if (_currentToggleBtn == categoryBtn_resource) {
                        toggleCategory = EShopCategory.EShop_Resource;
                    }
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.SHOP_CATEGORY_CHANGE, toggleCategory);
                }
            }
        }

        /// <summary>
        /// Non-null data is shown in full; null clears the panel through CleanDetailInfo. The full
        /// record is looked up again by ID, as tool or item data, to pick the model and the stats.
        /// </summary>
        public void RefreshCurrentItemInfo(ItemDataBase data) {
            if (data != null) {
                itemIconTexture.SetVisible(true);
                itemTitleLabel.text = data.GetLocalizedName();
                // 物品说明
                itemDetailLabel.text = data.GetLocalizedDesc();


                // 更换模型
                GameObject newModel = null;
                ToolData tool = null;
                ItemData item = null;
                EItemType itemType;

                // Tool IDs use GetToolData and the tool's ToolRes for the model. Every other ID
                // uses GetItemData and the first HoldIDs entry, so such items need at least one
                // HoldIDs entry.
                if (ItemBase.IsToolID(data.GetID())) {
                    tool = ItemManager.instance.GetToolData(data.GetID());
                    newModel = UIUtils.GetShopModelGameObject(tool.ToolRes);
                    itemType = EItemType.EItem_Tool;
                } else {
                    item = ItemManager.instance.GetItemData(data.GetID());
                    newModel = UIUtils.GetShopModelGameObject(item.HoldIDs[0]);
                    itemType = item.ItemType;
                }


                // The new model copies the old one's position, rotation and local scale, so the
                // preview stays in the same place. It is parented to modelContainer and set to the
                // layer recorded in OnInit.
                GameObject modelInstance = GameObject.Instantiate(newModel, currentModel.transform.position, currentModel.transform.rotation) as GameObject;
                modelInstance.transform.parent = modelContainer.transform;
                modelInstance.transform.localScale = currentModel.transform.localScale;
                UIUtils.SetLayerRecursively(modelInstance, currentModelLayer);

                // The previous preview is destroyed so that only the newest model stays in the
                // container.
                if (currentModel != modelInstance) {
                    GameObject.Destroy(currentModel);
                }

                currentModel = modelInstance;

                itemDetailInfoGroup.SetActive(true);

                // The detail group switched on above stays visible for the listed types and is
                // hidden again for any other type.
                switch (itemType) {
                    // 种子，道具，家畜，鱼，农产品
                    case EItemType.EItem_Basic:
                    case EItemType.EItem_Seed:
                    case EItemType.EItem_Farming:
                    case EItemType.EItem_Animal:
                    case EItemType.EItem_Fish:
                    case EItemType.EItem_Dish:
                    case EItemType.EItem_Fertilizer:
                    case EItemType.EItem_SkillBook:

                        // Seed, basic, skill book and fertilizer items show no effect line.
                        // Farming, animal, fish and dish items show their HP and stamina bonuses.
                        if (itemType == EItemType.EItem_Seed || itemType == EItemType.EItem_Basic || itemType == EItemType.EItem_SkillBook || itemType == EItemType.EItem_Fertilizer) {
                            itemPlusInfoTitleLabel.text = string.Empty;
                            itemPlusInfoLabel.text = string.Empty;
                        } else {
                            itemPlusInfoTitleLabel.text = LocManager.instance.DoLoc("UITXT_ITEM_EFFECT");
                            // + hp, + sp
                            itemPlusInfoLabel.text = string.Empty;
                            // Only positive bonuses are written. With AddHP 20 and AddStamina 5
                            // the label reads "+20HP +5SP"; with stamina only, it starts with a
                            // space: " +5SP".
                            if (item.AddHP > 0) {
                                itemPlusInfoLabel.text = "+" + item.AddHP.ToString() + "HP";
                            }
                            if (item.AddStamina > 0) {
                                itemPlusInfoLabel.text += " +" + item.AddStamina.ToString() + "SP";
                            }
                        }

                        // The second info line is used only by tools, so it is cleared for all of
                        // these types.
                        itemPlusInfoTitleLabel2.text = string.Empty;
                        itemPlusInfoLabel2.text = string.Empty;
                        break;
                    // 工具
                    case EItemType.EItem_Tool:
                        itemPlusInfoTitleLabel.text = LocManager.instance.DoLoc("UITXT_ITEM_ATTACK_POWER"); // #Attack Power:
                        // Only the first entries of MinStrenth and MaxStrenth are shown; for
                        // example, 3 and 7 give "3 ~ 7".
                        itemPlusInfoLabel.text = tool.MinStrenth[0].ToString() + " ~ " + tool.MaxStrenth[0].ToString();

                        itemPlusInfoTitleLabel2.text = LocManager.instance.DoLoc("UITXT_ITEM_DURABILITY"); // #Durability
                        itemPlusInfoLabel2.text = tool.Durability.ToString();
                        break;
                    default:
                        itemDetailInfoGroup.SetActive(false);
                        break;
                }
                // available pirce
                itemPriceLabel.text = data.PriceForBuying.ToString();

            } else {
                CleanDetailInfo();
            }
        }

    }
}
