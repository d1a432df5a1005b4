/*
 * Drives a crafting screen for an interactable entity. It lists the reactions the entity offers,
 * shows the selected reaction's result, a 3D model, its materials and gold cost, and performs the
 * reaction a chosen number of times. SetOwnerInteractEntity must be called before
 * setChemReactionUIType, which loads the reaction list from the owner's data id, builds the rows
 * and selects the first one. Selecting a row or changing the amount leads into
 * RefreshRecipeItemInfo, which recomputes slot labels, colours, cost and button states from the
 * shared selection and makeAmount. Gold changes arrive as events that are registered on open and
 * removed on destroy, and they animate the gold label.
 */
using System;
using System.Collections.Generic;
using TsiU;
using SolneZa;
using DG.Tweening;
using Winter;
using UnityEngine;

namespace COW
{
    public class UIHudChemReactionController : UIBaseController
    {
        private HudChemReactionView m_View;

        protected GameObject m_objectItemPrefabRes;

        /// <summary>
        /// Group holding the preview model; OnUIInit moves it under the UI root, so OnUIDestory
        /// destroys it explicitly.
        /// </summary>
        GameObject item3DModelGroup;
        /// <summary>
        /// The preview model now shown, and the layer copied onto every model that replaces it.
        /// </summary>
        GameObject currentModel;
        int currentModelLayer;
        Player _currentPlayer;
        EMenuID _currentMenuID = EMenuID.None;
        /// <summary>
        /// Gold value shown on the label, and the value the tween is moving toward.
        /// </summary>
        int _currentGold;
        int _targetGold;

        /// <summary>
        /// Row currently highlighted; OnStartBtnClick performs its reaction.
        /// </summary>
        UIHudChemReactionDataItem lastSelectItem;
        int _currentSelectedCRDataIdx;
        /// <summary>
        /// Entity whose reactions are listed; its data id selects the reactions, and its holder,
        /// used as a BoxElement, supplies the id passed when reacting.
        /// </summary>
        Winter.InteractEntity _ownerInteractEntity;

        /// <summary>
        /// Reaction data of the selected row, read by RefreshRecipeItemInfo.
        /// </summary>
        Winter.ChemReactionData currentSelectedChemReactionData;
        /// <summary>
        /// The three material slots, filled in index order.
        /// </summary>
        List<UIInventorySlot> m_RecipeItemSlots = new List<UIInventorySlot>();

        List<UIHudChemReactionDataItem> m_lstChemReactionItems = new List<UIHudChemReactionDataItem>();

        /// <summary>
        /// The amount per craft is kept between 1 and maxMakeAmount by the Add and Reduce handlers.
        /// </summary>
        private int maxMakeAmount = 5;
        private int makeAmount = 1;

        ResourceID inventorySlotChangeSFXresID = ResourceIDDef.SFX_INVENTORYSLOT_CHANGE;

        public UIHudChemReactionController()
        {
        }

        public void SetOwnerInteractEntity( Winter.InteractEntity ent)
        {
            _ownerInteractEntity = ent;
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDCHEMREACTION;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // 初始化界面
            m_View = CreateView<HudChemReactionView>();

            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(m_View.ItemListScrollView);

            {

                m_objectItemPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UIHUDCHEMREACTION_LISTITEM, false) as GameObject;
            }
            //init listener
            {
                EventDelegate.Add(m_View.BtnStart.onClick, OnStartBtnClick);
                EventDelegate.Add(m_View.BtnClose.onClick, OnCloseBtnClick);
                EventDelegate.Add(m_View.BtnExit.onClick, OnCloseBtnClick);

                EventDelegate.Add(m_View.BtnAdd.onClick, OnAddBtnClick);
                EventDelegate.Add(m_View.BtnReduce.onClick, OnReduceBtnClick);
             }

            {//init recipe

                m_RecipeItemSlots.Add(m_View.slotInst0);
                m_RecipeItemSlots.Add(m_View.slotInst1);
                m_RecipeItemSlots.Add(m_View.slotInst2);

                // The amount starts at 1, so Reduce starts hidden.
                m_View.BtnReduce.SetVisible(false);

                m_View.tipItem.init();

                // Each slot's click passes its index and the slot itself to OnRecipeSlotBtnClick,
                // bound by method name, so the handler's name and parameter list must keep
                // matching.
                for (UInt32 i = 0; i < m_RecipeItemSlots.Count; i++)
                {
                    UIInventorySlot item = m_RecipeItemSlots[ (int)i];
                    EventDelegate clickDelegate = new EventDelegate(this, "OnRecipeSlotBtnClick");
                    clickDelegate.parameters[0] = new EventDelegate.Parameter(i);
                    clickDelegate.parameters[1] = new EventDelegate.Parameter(item);
                    item.GetComponent<UIButton>().onClick.Add(clickDelegate);
                }
            }

            {
                item3DModelGroup = m_View.group3DModel;

                if (item3DModelGroup != null)
                {
                    // Reparenting to the top of the UI hierarchy takes the group out from under
                    // this controller, so it is not removed along with it; OnUIDestory destroys it
                    // instead.
                    GameObject root = NGUITools.GetRoot(item3DModelGroup.gameObject);
                    item3DModelGroup.transform.parent = root.transform;


                    currentModel = m_View.itemModel;
                    // The placeholder model's layer is stored so that models swapped in later
                    // render on the same layer.
                    currentModelLayer = m_View.itemModel.layer;
                }

            }

            m_View.LabelNeedMoney.text = "0";
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();

            // The local player is cached on the first opening; its gold seeds both the displayed
            // and the target value, so no tween is pending.
            if (_currentPlayer == null)
            {
                _currentPlayer = GameFacade.CurrentLocalPlayer();

            }

            _currentGold = _targetGold = _currentPlayer.Gold;
            m_View.LabelMyMoney.text = _currentGold.ToString();

            {

                // Bonus-effect labels and icons start empty until a row with effects is selected.
                m_View.itemPlusInfoTitleLabel.text = string.Empty;
                m_View.itemPlusInfoLabel.text = string.Empty;
                m_View.itemPlusInfoTitle2Label.text = string.Empty;
                m_View.itemPlusInfo2Label.text = string.Empty;
                m_View.iconItemPlus.gameObject.SetActive(false);
                m_View.iconItemPlus2.gameObject.SetActive(false);
            }

            // Paired with the removal in OnUIDestory.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
        }

        protected override void OnUIDestory()
        {
            // The model group lives outside this controller's hierarchy, so it is destroyed here;
            // the gold handler registered in OnUIOpen is removed as well.
            GameObject.Destroy(item3DModelGroup);
            base.OnUIDestory();

            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.GOLD_WITH_SELF, OnPlayerGoldChange);
        }

        /// <summary>
        /// Entry point once the owner is set: records the menu, appends rows to the existing list
        /// and selects the first.
        /// </summary>
        public void setChemReactionUIType(EMenuID menuID)
        {
            _currentMenuID = menuID;

            AddChemReactionData(false);
            RefreshList();

            if (m_lstChemReactionItems.Count > 0)
            {
                OnItemLineClick(m_lstChemReactionItems[0]);
            }
        }

        private void AddChemReactionData(bool isRefresh)
        {
            Winter.EChemReactionType reactionType = EChemReactionType.Food;
            List<Winter.ChemReactionData> itemData = new List<Winter.ChemReactionData>();

            if (_currentMenuID == EMenuID.Cooker)
            {
                reactionType = Winter.EChemReactionType.Food;
            }
            else if (_currentMenuID == EMenuID.Forge)
            {
                reactionType = Winter.EChemReactionType.Item;
            }

            // Reactions are looked up by the owner entity's data id, so _ownerInteractEntity must
            // be set beforehand.
            ushort uniqueId = _ownerInteractEntity.GetData().id;

            itemData = Winter.ChemReactionManager.Instance.GetAllReactionData(uniqueId);

            int itemDataId;

            string itemName = String.Empty;
            String iconSpr = String.Empty;

            // Each target id is resolved as a tool or an item to get its name and icon. When a
            // lookup fails, the id is logged and the icon is empty, while the name keeps the
            // previous iteration's value because it is declared outside the loop.
            for (int i = 0; i < itemData.Count; i++)
            {
                Winter.ChemReactionData myData = itemData[i];
                itemDataId = myData.TargetID;
                
                if (ItemBase.IsToolID(itemDataId))
                {
                    Winter.ToolData toolData = Winter.ItemManager.instance.GetToolData((uint)itemDataId);
                    if (toolData != null)
                    {
                        itemName = toolData.GetLocalizedName();
                    }
                    else {
                        Debug.Log("==================Wrong item id:" + myData.TargetID);
                    }

                    iconSpr = toolData != null ? toolData.Icon : String.Empty;
                }
                else
                {
                    Winter.ItemData data = Winter.ItemManager.instance.GetItemData((uint)itemDataId);

                    if (data != null)
                    {
                        itemName = data.GetLocalizedName();
                    }
                    else
                    {
                        Debug.Log("==================Wrong item id:" + myData.TargetID);
                    }
                    iconSpr = data != null ? data.Icon : String.Empty;
                }



                UIHudChemReactionDataItem item = new UIHudChemReactionDataItem()
                {
                    itemName = itemName,
                    crData = myData,
                    iconSpr = iconSpr
                };
                // With isRefresh true the rows are built but not added, leaving the list as it
                // was.
                if (isRefresh) continue;
                m_lstChemReactionItems.Add(item);
            }
        }

        private void RefreshList()
        {
            // Each row is instantiated from the prefab under the grid, and its button is bound by
            // method name to OnItemLineClick with the row's data item.
            foreach (UIHudChemReactionDataItem item in m_lstChemReactionItems)
            {
                item.itemGO = NGUITools.AddChild(m_View.Grid.gameObject, m_objectItemPrefabRes);
                item.SetupItem(m_View.Grid);
                EventDelegate clickDelegate = new EventDelegate(this, "OnItemLineClick");
                clickDelegate.parameters[0] = new EventDelegate.Parameter(item);
                item.itemGO.GetComponentInChildren<UIButton>().onClick.Add(clickDelegate);
            }
            m_View.ItemListScrollView.RepositionGrid(m_View.Grid);
        }

        private void OnCloseBtnClick()
        {
            // Close and Exit both dispatch the same toggle event.
            EventDispatcher dispatcher = GameFacade.CurrentGameEventDispatcher();
            dispatcher.DispatchEvent(EventID.ToggleChemicalReaction);
        }

        private void OnAddBtnClick()
        {
            // Clamped at maxMakeAmount: at 5, another press keeps 5, and RefreshRecipeItemInfo
            // then keeps Add hidden.
            makeAmount++;

            if (makeAmount > maxMakeAmount)
            {
                makeAmount = maxMakeAmount;
            }

            m_View.MakeCountLabel.text = makeAmount.ToString();
            RefreshRecipeItemInfo();
        }

        private void OnReduceBtnClick()
        {
            // Clamped at 1, the same way Add is clamped at the maximum.
            makeAmount--;

            if (makeAmount < 1)
            {
                makeAmount = 1;
            }

            m_View.MakeCountLabel.text = makeAmount.ToString();
            RefreshRecipeItemInfo();
        }

        private void OnStartBtnClick()
        {
            // Does nothing until a row has been selected.
            if (lastSelectItem != null)
            {
                Winter.IInteractEntityHolder holder = _ownerInteractEntity.EntityHolder;
                // The owner's holder is used as a BoxElement, and its GlobalUniqueID identifies
                // where each reaction takes place.
                BoxElement boxElement = holder as BoxElement;

                // The reaction runs once per unit, so an amount of 3 calls DoReaction three times
                // with the same data.
                for(int i = 0; i < makeAmount;i++)
                {
                    Winter.ChemReactionManager.Instance.DoReaction(boxElement.GlobalUniqueID, lastSelectItem.crData);
                }

                // This call adds no rows; each existing row then refreshes its own data, and the
                // grid is laid out again.
                AddChemReactionData(true);

                foreach (UIHudChemReactionDataItem item in m_lstChemReactionItems)
                {
                    item.refreshData();
                }
                m_View.ItemListScrollView.RepositionGrid(m_View.Grid);

                // Reselecting the same row resets the amount to 1 and recomputes the material
                // counts and buttons.
                OnItemLineClick( lastSelectItem);

                //Close UI
                EventDispatcher dispatcher = GameFacade.CurrentGameEventDispatcher();
                dispatcher.DispatchEvent(EventID.ToggleChemicalReaction);
            }
        }

        private void OnItemLineClick(UIHudChemReactionDataItem item)
        {
            // Every selection resets the amount to 1.
            makeAmount = 1;
            m_View.MakeCountLabel.text = makeAmount.ToString();

            AudioManager.instance.PlayOneShot(inventorySlotChangeSFXresID);
            // Only one row is highlighted, so the previous row's background is switched off first.
            if (lastSelectItem != null)
            {
                lastSelectItem.BgSelected.enabled = false;
            }

            lastSelectItem = item;
            lastSelectItem.BgSelected.enabled = true;
            currentSelectedChemReactionData = item.crData;

            int targetId = currentSelectedChemReactionData.TargetID;

            GameObject aModelGO = null;

            Winter.EItemType itemType;

            Winter.ToolData toolData = null;
            Winter.ItemData itemData = null;

            // Tool targets take their name, description and model from tool data; other targets
            // use item data and the model of their first hold id.
            if (Winter.ItemBase.IsToolID(targetId))
            {
                toolData = Winter.ItemManager.instance.GetToolData((uint)targetId);
                m_View.TargetNameTitle.text = toolData.GetLocalizedName();
                m_View.LabelDetail.text = toolData.GetLocalizedDesc();

                aModelGO = UIUtils.GetShopModelGameObject(toolData.ToolRes);

                itemType = Winter.EItemType.EItem_Tool; ;
            }
            else
            {
                itemData = Winter.ItemManager.instance.GetItemData((uint)targetId);
                m_View.TargetNameTitle.text = itemData.GetLocalizedName();
                m_View.LabelDetail.text = itemData.GetLocalizedDesc();

                aModelGO = UIUtils.GetShopModelGameObject(itemData.HoldIDs[0]);

                itemType = itemData.ItemType;
            }
            
            {
                // Bonus labels are cleared first so values from the previous selection do not
                // linger.
                m_View.itemPlusInfoTitleLabel.text = string.Empty;
                m_View.itemPlusInfoLabel.text = string.Empty;
                m_View.itemPlusInfoTitle2Label.text = string.Empty;
                m_View.itemPlusInfo2Label.text = string.Empty;
                m_View.iconItemPlus.gameObject.SetActive(false);
                m_View.iconItemPlus2.gameObject.SetActive(false);
            }

            switch (itemType)
            {
                case Winter.EItemType.EItem_Basic:
                case Winter.EItemType.EItem_Seed:
                case Winter.EItemType.EItem_Farming:
                case Winter.EItemType.EItem_Animal:
                case Winter.EItemType.EItem_Fish:
                case Winter.EItemType.EItem_Dish:
                case Winter.EItemType.EItem_SkillBook:
                    {
                        // Basic, Seed and SkillBook share this case but are excluded here, so only
                        // Farming, Animal, Fish and Dish items show HP and stamina gains, each
                        // only when positive; for example, AddHP 20 shows "+20 HP".
                        if (itemType != Winter.EItemType.EItem_Seed && itemType != Winter.EItemType.EItem_Basic && itemType != Winter.EItemType.EItem_SkillBook)
                        {
                            if (itemData.AddHP > 0)
                            {
                                m_View.itemPlusInfoTitleLabel.text = LocManager.instance.DoLoc("UITXT_ITEM_EFFECT");
                                m_View.iconItemPlus.gameObject.SetActive(true);
                                m_View.itemPlusInfoLabel.text = "+" + itemData.AddHP.ToString() + " HP";
                            }

                            if (itemData.AddStamina > 0)
                            {
                                m_View.itemPlusInfoTitle2Label.text = LocManager.instance.DoLoc("UITXT_ITEM_EFFECT");
                                m_View.iconItemPlus2.gameObject.SetActive(true);
                                // The label was just cleared, so the appended text ends up as " +N
                                // SP", for example " +15 SP".
                                m_View.itemPlusInfo2Label.text += " +" + itemData.AddStamina.ToString() + " SP";
                            }
                        }
                    }
                    break;
                case Winter.EItemType.EItem_Tool:

                    m_View.itemPlusInfoTitleLabel.text = LocManager.instance.DoLoc("UITXT_ITEM_ATTACK_POWER");
                    // Attack power shows the first entries of the tool's minimum and maximum
                    // strength, for example "3 ~ 7".
                    m_View.itemPlusInfoLabel.text = toolData.MinStrenth[0].ToString() + " ~ " + toolData.MaxStrenth[0].ToString();
                    break;
            }

            // A new model replaces the preview. It copies the old model's position, rotation and
            // scale, goes under the model container and takes the stored layer, and then the old
            // model is destroyed.
            if (aModelGO != null)
            {
                GameObject newModel = GameObject.Instantiate(aModelGO, currentModel.transform.position, currentModel.transform.rotation) as GameObject;
                newModel.transform.parent = m_View.modelContainer.transform;
                newModel.transform.localScale = currentModel.transform.localScale;
                UIUtils.SetLayerRecursively(newModel, currentModelLayer);
                if (currentModel != newModel)
                {
                    GameObject.Destroy(currentModel);
               
                }
                currentModel = newModel;
            }          
            // Material slots, cost and buttons depend on the new selection and the reset amount.
            RefreshRecipeItemInfo();
        }

        /// <summary>
        /// Recomputes the recipe panel from currentSelectedChemReactionData and makeAmount, so a
        /// row must already be selected.
        /// </summary>
        private void RefreshRecipeItemInfo()
        { 
            int myItemId = 0;
            //update Material Cost
            for (int i = 0; i < m_RecipeItemSlots.Count; i++)
            {
                // Slots beyond the reaction's material type count are hidden; with two materials,
                // slot 2 is hidden.
                if (i < ChemReactionManager.Instance.GetReactionMaterialTypeCount(currentSelectedChemReactionData))
                {
                    m_RecipeItemSlots[i].gameObject.SetActive(true);
                    myItemId = currentSelectedChemReactionData.MaterialIDs[i];

                    // The slot keeps its tool or item data so that OnRecipeSlotBtnClick can build
                    // the right tip.
                    if (Winter.ItemBase.IsToolID(currentSelectedChemReactionData.MaterialIDs[i]))
                    {
                        Winter.ToolData tool = Winter.ItemManager.instance.GetToolData((uint)myItemId);

                        m_RecipeItemSlots[i].setIcon(tool.Icon);
                        m_RecipeItemSlots[i].setItemName(tool.GetLocalizedName());

                        m_RecipeItemSlots[i].isTool = true;
                        m_RecipeItemSlots[i].toolData = tool;
                    }
                    else
                    {
                        Winter.ItemData item = Winter.ItemManager.instance.GetItemData((uint)currentSelectedChemReactionData.MaterialIDs[i]);

                        m_RecipeItemSlots[i].setIcon(item.Icon);
                        m_RecipeItemSlots[i].setItemName(item.GetLocalizedName());

                        m_RecipeItemSlots[i].isTool = false;
                        m_RecipeItemSlots[i].itemData = item;
                    }

                    // The required count is the per-craft count times makeAmount: with 2 per
                    // craft, an amount of 3 and 5 available, the label reads 5/6 in the warning
                    // colour.
                    if (ChemReactionManager.Instance.GetAvailableMaterialCount(myItemId, true) < (currentSelectedChemReactionData.MaterialCounts[i] * makeAmount))
                    {
                        m_RecipeItemSlots[i].setLabelColor(new Color(1f, 0.49f, 0.55f));
                    }
                    else
                    {
                        m_RecipeItemSlots[i].setLabelColor( new Color(0.76f, 0.69f, 0.66f));
                    }

                    m_RecipeItemSlots[i].setLabel( ChemReactionManager.Instance.GetAvailableMaterialCount(myItemId,true) + "/" + (currentSelectedChemReactionData.MaterialCounts[i] * makeAmount));
                }
                else
                {
                    m_RecipeItemSlots[i].gameObject.SetActive(false);
                }
            }

            //update start button
            m_View.BtnStart.isEnabled = ChemReactionManager.Instance.IsReactionReady(currentSelectedChemReactionData, makeAmount);

            //update gold cost
            m_View.LabelNeedMoney.text = (currentSelectedChemReactionData.GoldCost * makeAmount ).ToString();

            //update tips
            m_View.tipItem.hide(false);


            // Add is hidden at the maximum and Reduce at 1, matching the clamps in their handlers.
            m_View.BtnAdd.SetVisible(makeAmount != maxMakeAmount);
            m_View.BtnReduce.SetVisible(makeAmount != 1);
        }

        /// <summary>
        /// The event data carries the new gold at index 0 and the player at index 1; only the local
        /// player's changes are animated.
        /// </summary>
        private void OnPlayerGoldChange(params object[] data)
        {
            Player player = (Player)data[1];
            if (player == _currentPlayer)
            {
                _targetGold = (int)data[0];
                // The displayed gold counts toward the target over one second, and each tween step
                // rewrites the label through UpdateTween.
                var otw = DOTween.To(() =>
                {
                    return _currentGold;
                }, x =>
                {
                    _currentGold = x;
                }, _targetGold, 1);
                otw.OnUpdate(delegate
                {
                    this.UpdateTween(_currentGold);
                });
            }

           
        }

        private void UpdateTween(int num)
        {
            _currentGold = num;
            m_View.LabelMyMoney.text = _currentGold.ToString();
        }

        void OnRecipeSlotBtnClick(UInt32 idx, UIInventorySlot slot)
        {
            // The tip moves to the clicked slot's local position.
            m_View.tipItem.transform.localPosition = slot.transform.localPosition;
            if (slot.isTool)
            {
                m_View.tipItem.setName(slot.toolData.GetLocalizedName());
            }
            else
            {
                // For items, the source names are joined one per line, and the tip background
                // grows to fit: 47 plus 33 per source, so three sources give 146.
                string sources = String.Empty;
                string[] sourceNames = slot.itemData.GetSourceLocalizedNames();

                for (int i = 0; i < sourceNames.Length; i++)
                {
                    if (i > 0)
                    {
                        sources += "\n";
                    }

                    sources += sourceNames[i];
                }

                m_View.tipBg.height = 47 + 33 * sourceNames.Length;

                m_View.tipItem.setName(sources);
            }
            // The tip stays visible until RefreshRecipeItemInfo hides it on the next selection or
            // amount change.
            m_View.tipItem.enabled = true;
            m_View.tipItem.show(true);
        }

    }
}
