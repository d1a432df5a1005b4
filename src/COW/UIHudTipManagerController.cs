/*
 * Turns tip requests from the game event dispatcher into head-up tip widgets under the view's tip
 * group, and keeps them updated until they are removed. OnUIInit loads one prefab per tip kind.
 * OnUIOpen registers the handlers, and OnUIDestory unregisters them. OnTipActive chooses a prefab
 * and a content setter from the ETipType; it builds new instances through createTipInst and tracks
 * them in m_tipInsts. Each instance calls back into onTipInstRemove when it finishes. OnTipDestroy
 * and OnSceneCutStart hide instances and drop them from tracking, and the two damage handlers send
 * TIP_ACTIVE again as HPLose requests.
 */
using UnityEngine;
using SolneZa;
using System.Collections.Generic;
using TsiU;
using Winter;

namespace COW
{
    /// <summary>
    /// 提示窗tips管理器控制器。
    /// （基于头顶式提示的setActive触发开关）
    /// 应搭配UITipTextItem, UITipIconItem使用。
    /// 
    /// 提示类型参考 ETipType。
    /// * 搭配的tips显示类继承自
    ///     ITipInfoProvider_Common 或 ITipInfoProvider_Common的子类
    /// 具体请参考 ITipInfoProvider_XXX.cs-11 -将作物信息传递给UIHudTipManager
    /// 其中，目前作物信息状态，应搭配发起者 IntVariable config内 Custom Handler脚本一并修改 
    /// </summary>
    public class UIHudTipManagerController : UIBaseController
    {
        /// <summary>
        /// Created in OnUIInit; its tipGroup is the parent of every tip that createTipInst spawns,
        /// so no tip can be built before init.
        /// </summary>
        private HudTipManagerView m_View;

        /// <summary>
        /// Prefab templates fetched once in OnUIInit and cloned by createTipInst; the cases below
        /// share some of them, for example CropStatus, AnimalFeedback, AnimalProduct,
        /// MonsterFeedback and Fishing all clone the base icon prefab.
        /// </summary>
        protected GameObject m_baseTextTipPrefabRes = null;
        protected GameObject m_baseIconTipPrefabRes = null;
        protected GameObject m_baseHpBarTipPrefabRes = null;
        protected GameObject m_cropBasicTipPrefabRes = null;
        protected GameObject m_animalBasicTipPrefabRes = null;
        protected GameObject m_useTipPrefabRes = null;
        protected GameObject m_moneyChangeTipPrefabRes = null;
        protected GameObject m_spChangeTipPrefabRes = null;
        protected GameObject m_expChangeTipPrefabRes = null;
        protected GameObject m_hpLoseTipPrefabRes = null;
        protected GameObject m_chemReactionTipPrefabRes = null;
        protected GameObject m_chattingPopupGeneralTipPrefabRes = null;  //精灵对话气泡通用Tip的预制件
        protected GameObject m_furnitureEventTipPrefabRes = null;  //家具播放的物体
        protected GameObject m_animalHungryTipPrefabRes = null;

        // 保存所有生成的挂在栏tip物体
        List<GameObject> m_tipInsts = new List<GameObject>();

        //仅用于处理货币变化的tip
        int moneyTipCount = 0;
        /// <summary>
        /// The single money-change widget; ChangeMoney creates it once and afterwards only updates
        /// it with the running total held in moneyTipCount.
        /// </summary>
        UITipMoneyChangeItem tipMoneyChange = null;
        /// <summary>
        /// One chat-bubble group per GSTalk provider, matched by owner; onTipInstRemove drops a
        /// group when its instance is removed, and the GSTalk lookup prunes entries that have
        /// become null.
        /// </summary>
        List<UITipChattingPopupGroup> tipChattingPopupGroupList = new List<UITipChattingPopupGroup>();

        //仅用于显示动物基础信息的UI
        UITipAnimaBasicItem tipAnimBasic = null;

        //----------------------------------------------------------------------------
        // 静态函数提供
        //----------------------------------------------------------------------------
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDTIP_MANAGER;
        }

        //----------------------------------------------------------------------------
        // 基类接口
        //----------------------------------------------------------------------------
        protected override void OnUIInit()
        {
            base.OnUIInit();
            // The view must exist before any tip is created, because createTipInst parents clones
            // to m_View.tipGroup.
            m_View = CreateView<HudTipManagerView>();

            //加载tip预制
            m_baseTextTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_BASETEXT) as GameObject;
            m_baseIconTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_BASEICON) as GameObject;
            m_baseHpBarTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_BASEHPBAR) as GameObject;
            m_cropBasicTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_CROPBASIC) as GameObject;
            m_animalBasicTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_ANIMALBASIC) as GameObject;
            m_useTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_USETIP) as GameObject;
            m_moneyChangeTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_MONEYCHANGE) as GameObject;
            m_spChangeTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_SPCHANGE) as GameObject;
            m_expChangeTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_EXPCHANGE) as GameObject;
            m_hpLoseTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_HPLOSE) as GameObject;
            m_chemReactionTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_CHEMREACTION) as GameObject;
            m_furnitureEventTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_FURNITUREEVENT) as GameObject;
            m_animalHungryTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_ANIMALHUNGRY) as GameObject;
            m_chattingPopupGeneralTipPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UITIP_CHATTINGPOPUPGENERAL) as GameObject;
        }
        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // The same handler methods are passed here and in OnUIDestory, so each registration
            // has a matching removal.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.TIP_ACTIVE, OnTipActive);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.TIP_DESTROY, OnTipDestroy);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.SCENECUT_START, OnSceneCutStart);
            // Player and enemy damage are both converted into HPLose tip requests by the handlers
            // at the end of this class.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.PLAYER_TakeDamage, OnPlayerTakeDamage);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.ENEMY_TakeDamage, OnEnemyTakeDamage);
        }
        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.TIP_ACTIVE, OnTipActive);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.TIP_DESTROY, OnTipDestroy);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.SCENECUT_START, OnSceneCutStart);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.PLAYER_TakeDamage, OnPlayerTakeDamage);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.ENEMY_TakeDamage, OnEnemyTakeDamage);
        }

        //----------------------------------------------------------------------------
        // 事件处理
        //----------------------------------------------------------------------------

        // 新建tips
        void OnTipActive(params object[] data)
        {
            // Expected layout is data[0] as a boxed ETipType and data[1] as the provider object
            // for the tip; a null or empty array does nothing.
            if ((null != data) && (data.Length > 0))
            {
                ETipType tipType = (ETipType)data[0];

                //若调用方发送的tip对应的目标，原先已经存在挂在栏，此处只需延长挂在栏生存
                UITipTextItem existTipItem = null;
                GameObject existTipInst = null;
                // Reuse lookup: an instance counts as the same tip only when its data equals
                // data[1] under == and its tipType matches. When one is found, the cases below
                // skip creation and only refresh that instance's content through existTipItem.
                foreach (GameObject inst in m_tipInsts)
                {
                    existTipItem = inst.GetComponent<UITipTextItem>();
                    if ((existTipItem.data == data[1]) && (existTipItem.tipType == tipType))
                    {
                        existTipInst = inst;
                        break;
                    }
                }

                switch (tipType)
                {
                    // CropBasic, FurnitureBasic and Pickup are accepted but produce no tip.
                    case ETipType.CropBasic:       //--作物基础信息
                        
                        break;

                    case ETipType.CropStatus:      //--作物状态(信息HUD提示)
                        if (existTipInst == null)
                        {
                            // A new crop-status instance gets a delay argument of 0.5 and
                            // otherwise the default always and duration values.
                            existTipItem = createTipInst(m_baseIconTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0.5f);
                        }

                        var cropStatusData = data[1] as ITipInfoProvider_CropStatus;
                        // Only the WaterPlease status sets an icon; any other status leaves the
                        // instance's current icon as it is.
                        if (cropStatusData.TipGetStatus() == ETipCropStatus.WaterPlease)
                        {
                            (existTipItem as UITipIconItem).setIcon("water");
                        }
                        break;

                    case ETipType.AnimalBasic:     //--动物HUD基础
                        if (existTipInst == null)
                        {
                            // Animal basic info uses one persistent widget. The first request
                            // creates it, and later requests re-point that same widget at the new
                            // provider through showTipProvider with duration 1 and always true.
                            if (tipAnimBasic == null)
                            {
                                //基础tip显示常驻
                                tipAnimBasic = createTipInst(m_animalBasicTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0.0f) as UITipAnimaBasicItem;
                            }
                            else
                            {
                                tipAnimBasic.showTipProvider(data[1] as ITipInfoProvider_Common, tipType, 1.0f, true);
                            }
                        }
                        ITipInfoProvider_AnimalBasic tipAnimBasicDat = data[1] as ITipInfoProvider_AnimalBasic;

                        // Name and friendliness are written to tipAnimBasic even when a matching
                        // instance already exists.
                        tipAnimBasic.setName(tipAnimBasicDat.TipGetName());
                        // Friendliness is impression over its maximum as floats; for example, 30
                        // of 120 gives 0.25.
                        tipAnimBasic.setFriendly(((float)tipAnimBasicDat.TipGetImpression()) / ((float)tipAnimBasicDat.TipGetImpressionMax()));
                        break;

                    case ETipType.AnimalFeedback:  //--动物反馈信心
                        if (existTipInst == null)
                        {
                            // Any feedback other than Like falls through to the dislike icon.
                            existTipItem = createTipInst(m_baseIconTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false);
                        }

                        var animalFeedbackData = data[1] as ITipInfoProvider_AnimalFeedback;
                        if (animalFeedbackData.TipGetFeedback() == ETipAnimalFeedback.Like)
                        {
                            (existTipItem as UITipIconItem).setIcon("other_like");
                        }
                        else
                        {
                            (existTipItem as UITipIconItem).setIcon("other_dislike");
                        }
                        break;

                    case ETipType.AnimalProduct:   //--动物产出(头顶式提示)
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_baseIconTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f);
                        }

                        var productData = data[1] as ITipInfoProvider_AnimalProduct;
                        uint productItemID = productData.TipGetProductItemID();
                        // The icon name comes from the item table: the provider's product item id
                        // is looked up through ItemManager, and its Icon is shown.
                        string productIcon = ItemManager.instance.GetItemData(productItemID).Icon;
                        (existTipItem as UITipIconItem).setIcon(productIcon);

                        break;

                    case ETipType.MonsterBasic:
                        if (existTipInst == null)
                        {
                            // Monster tips use the HP bar prefab with the default delay, always
                            // and duration values; only the name is set here.
                            existTipItem = createTipInst(m_baseHpBarTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType);
                        }
                        var monsterData = data[1] as ITipInfoPorvider_MonsterBasic;
                        existTipItem.setName(monsterData.TipGetMonsterName());
                        
                        break;

                    case ETipType.MonsterFeedback:
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_baseIconTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false);
                        }
                        var monsterFeedbackData = data[1] as ITipInfoPorvider_MonsterFeedback;
                        // Monster feedback reuses the ETipAnimalFeedback values, so it maps to the
                        // same two icons as animal feedback.
                        if (monsterFeedbackData.TipGetMonsterFeedback() == ETipAnimalFeedback.Like)
                        {
                            (existTipItem as UITipIconItem).setIcon("other_like");
                        }
                        else
                        {
                            (existTipItem as UITipIconItem).setIcon("other_dislike");
                        }
                        break;

                    case ETipType.FurnitureBasic:  //--(不再处理)家具访问状态信息
                        
                        break;

                    case ETipType.UseTip:          //--动词操作指引式
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_useTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0.8f);
                        }
                        var useTipData = data[1] as ITipInfoProvider_UseTip;
                        // The tool type picks an icon name. Shears and any unlisted tool leave
                        // tipTool empty, and that empty value is still passed to setIcon.
                        EToolType tooltype = useTipData.TipGetToolDataID();

                        string tipTool = string.Empty;
                        switch (tooltype)
                        {
                            case EToolType.ETool_Hoe:
                                tipTool = "hoe_0";
                                break;
                            case EToolType.ETool_Pickaxe:
                                tipTool = "hammer_1";
                                break;
                            case EToolType.ETool_Axe:
                                tipTool = "axe_2";
                                break;
                            case EToolType.ETool_WaterCan:
                                tipTool = "watercan_0";
                                break;
                            case EToolType.ETool_FishPole:
                                tipTool = "fishingrod_0";
                                break;
                            case EToolType.ETool_Sickle:
                                tipTool = "tool_sickle";
                                break;
                            case EToolType.ETool_Shears:
                                tipTool = string.Empty;
                                break;
                            default:
                                break;
                        }
                        (existTipItem as UITipUseTipItem).setIcon(tipTool);
                        break;

                    case ETipType.Pickup://物品拾取 （头顶式提示）9.0 --段是否提示?
                        break;

                    case ETipType.Fishing:        //--钓鱼
                        if (existTipInst == null)
                        {
                            // Fishing passes a duration of 0 explicitly, and its icon is fixed
                            // whatever the provider holds.
                            existTipItem = createTipInst(m_baseIconTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, true, 0f);
                        }
                        Winter.WildFish wildFish = data[1] as Winter.WildFish;   //fish tip不需要参数 
                        (existTipItem as UITipIconItem).setIcon("other_exclamation");

                        break;

                    case ETipType.NoMoney:        //--金钱不足(信息头顶式提示)
                        if (existTipInst == null)
                        {
                            // No-money tips reuse the use-tip prefab with a fixed icon.
                            existTipItem = createTipInst(m_useTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false);
                        }
                        (existTipItem as UITipUseTipItem).setIcon("other_nomoney");
                        break;
                    case ETipType.ChangeMoney:     //--金钱变化

                        // Money changes build up in one widget. It is created only when no
                        // matching instance exists and none is held in tipMoneyChange.
                        if (existTipInst == null && tipMoneyChange == null)
                        {
                            //基础tip显示常驻
                            tipMoneyChange = createTipInst(m_moneyChangeTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false) as UITipMoneyChangeItem;
                        }
                        // Each request adds its amount to the running total; for example, +50 and
                        // then -20 shows 30. The total goes back to zero when the widget's
                        // instance is removed.
                        moneyTipCount += (data[1] as MoneyTip).money;
                        tipMoneyChange.setMoney(moneyTipCount);

                        break;

                    case ETipType.ChangeSP:       //--SP变化
                        if (existTipInst == null)
                        {
                            // SP and EXP changes get one widget per distinct provider with
                            // duration 0.66, and each shows the single value passed in, not a
                            // running sum.
                            existTipItem = createTipInst(m_spChangeTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false, 0.66f) as UITipSpChangeItem;
                        }
                        (existTipItem as UITipSpChangeItem).setValue((data[1] as SPTip).value);
                        break;

                    case ETipType.ChangeEXP:       //--EXP变化
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_expChangeTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false, 0.66f) as UITipExpChangeItem;
                        }
                        (existTipItem as UITipExpChangeItem).setValue((data[1] as EXPTip).value);
                        break;

                    case ETipType.HPLose:          //--减血
                        if (existTipInst == null)
                        {
                            // Each damage event builds a new HPLoseTip, so reuse needs that same
                            // object; a new hit gets its own widget with duration 0.5.
                            existTipItem = createTipInst(m_hpLoseTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f, false, 0.5f);
                        }
                        (existTipItem as UITipHPLoseItem).setValue((data[1] as HPLoseTip).value);
                        break;

                    // Chat lines do not use the shared reuse lookup. Bubbles are grouped per owner
                    // provider: a group is created on the first line with duration 6, and each
                    // request appends one line of text.
                    case ETipType.GSTalk:
                        ITipInfoProvider_GSTalk content = data[1] as ITipInfoProvider_GSTalk;
                        {
                            //查找已经存在的气泡组
                            UITipChattingPopupGroup currChattingPopupGroup = null;
                            bool isExisted = false;
                            for (int i = 0; i < tipChattingPopupGroupList.Count; i++)
                            {
                                // Entries that compare equal to null, as destroyed Unity
                                // components do, are removed in place; i-- keeps the index on the
                                // element that shifted down.
                                if (tipChattingPopupGroupList[i] == null)
                                {
                                    tipChattingPopupGroupList.RemoveAt(i);
                                    i--;
                                    continue;
                                }
                                if (tipChattingPopupGroupList[i].owner == content)
                                {
                                    isExisted = true;
                                    currChattingPopupGroup = tipChattingPopupGroupList[i];
                                    break;
                                }
                            }
                            //如果气泡组不存在，先创建一个
                            if (!isExisted)
                            {
                                currChattingPopupGroup = createTipInst(m_chattingPopupGeneralTipPrefabRes, content, tipType, 0F, false, 6F) as UITipChattingPopupGroup;
                                // The owner is set right after creation so the next line from the
                                // same provider finds this group.
                                currChattingPopupGroup.owner = content;
                                tipChattingPopupGroupList.Add(currChattingPopupGroup);
                            }
                            //添加一条气泡
                            currChattingPopupGroup.addText(content.TipGetContent());
                        }
                        break;

                    case ETipType.ActiveChemReaction:
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_chemReactionTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType, 0f);
                        }

                        ChemReactionTipHolder holder = data[1] as ChemReactionTipHolder;

                        // The instance GameObject is renamed from the workstation id; for example,
                        // id 7 gives chemReactionTip_7.
                        existTipItem.name = "chemReactionTip_" + holder.ChemReaction.WorkStationID.ToString();
                        ((UITipChemReactionItem)existTipItem).setChemReactionDat(holder.ChemReaction);
                        break;

                    case ETipType.FurnitureEvent:
                        if (existTipInst == null)
                        {
                            // Furniture-event and animal-hungry tips only create the instance;
                            // nothing is refreshed when a match is reused.
                            existTipItem = createTipInst(m_furnitureEventTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType);
                        }
                        break;

                    case ETipType.AnimalHungry:
                        if (existTipInst == null)
                        {
                            existTipItem = createTipInst(m_animalHungryTipPrefabRes, data[1] as ITipInfoProvider_Common, tipType);
                        }
                        break;


                    default:                       //--未知类型
                        break;
                }
            }
        }

        // 新建tip一般化函数
        UITipTextItem createTipInst(GameObject prefabGO, ITipInfoProvider_Common data
            , ETipType type, float delay = 0f, bool always = true, float durationTime = 1f)
        {
            // Clones the prefab under the tip group and tracks the clone before it is initialised.
            // delay, always and durationTime go unchanged to showTipProvider, and each tip kind
            // above picks its own values.
            GameObject go = NGUITools.AddChild(m_View.tipGroup.gameObject, prefabGO);
            m_tipInsts.Add(go);
            UITipTextItem tipTextItem = go.GetComponent<UITipTextItem>();
            tipTextItem.init();

            // 当tip结束工作要销毁时，OnRemove里派发事件回调
            EventDelegate removeHandle = new EventDelegate(this, "onTipInstRemove");
            // NGUI's EventDelegate binds onTipInstRemove by name, with the clone as its single
            // argument, so that method's name and signature must stay in step with this string.
            removeHandle.parameters[0] = new EventDelegate.Parameter(go);
            tipTextItem.OnRemove.Add(removeHandle);

            //激活tip dat值
            tipTextItem.showTipProvider(data, type, durationTime, always, delay);

            return tipTextItem;
        }

        // 单tip工作结束回调
        // OnRemove中回调(完全被移除前)
        void onTipInstRemove(GameObject go)
        {
            // Removing the money widget resets the running total, so the next ChangeMoney starts
            // from zero; GetComponentInChildren also checks the root object.
            if (go.GetComponentInChildren<UITipMoneyChangeItem>() != null)
            {
                moneyTipCount = 0;
            }


            //不是动物基础信息的tip永远消失掉
            // 当物体被销毁时
            // 所有继承自此子类事件都应交到这里处理
            if (go.GetComponent<UITipAnimaBasicItem>() == null)
            {
                // Every instance other than the animal-basic widget is unlinked from both lists
                // and destroyed. The animal-basic widget stays alive and tracked, so later
                // AnimalBasic requests keep reusing it through tipAnimBasic.
                tipChattingPopupGroupList.Remove(go.GetComponent<UITipChattingPopupGroup>());
                m_tipInsts.Remove(go);
                Destroy(go);
            }
        }

        // tip删除
        void OnTipDestroy(params object[] data)
        {
            // data[0] is the provider whose tips should go; a null value or a value that is not a
            // provider does nothing.
            ITipInfoProvider_Common tipInstData = data[0] as ITipInfoProvider_Common;
            if (null != tipInstData)
            {
                for (int i = 0; i < m_tipInsts.Count; i++)
                {
                    UITipTextItem inst = m_tipInsts[i].GetComponent<UITipTextItem>();

                    if (tipInstData is UITipMoneyChangeItem)
                    {
                        moneyTipCount = 0;
                    }

                    // Every instance bound to that provider is disabled, hidden with hide(false)
                    // instead of the immediate hide(true) used on scene cut, and dropped from
                    // tracking. RemoveAt followed by i-- keeps the scan on the next element.
                    if (inst.tipInfo == tipInstData)
                    {
                        inst.enabled = false;
                        inst.hide(false);
                        m_tipInsts.RemoveAt(i);
                        i--;
                    }
                }

            }

        }

        // 场景切换时
        void OnSceneCutStart(params object[] data)
        {
            // All tracked tips are hidden without their end effect. The list is cleared after the
            // loop rather than inside it, because changing a List during foreach throws.
            foreach (GameObject item in m_tipInsts)
            {
                UITipTextItem inst = item.GetComponent<UITipTextItem>();

                // 不播放结束效果，直接移走
                inst.hide(true);
            }

            // 直接清空所有tip实例索引
            m_tipInsts.Clear();
        }

        //玩家减血tip
        void OnPlayerTakeDamage(params object[] data)
        {
            // data[0] must be a boxed Vector3 and data[1] a boxed int; other types fail the
            // unboxing casts.
            Vector3 worldPos = (Vector3)data[0]; //tip位置
            int loseHP = (int)data[1];
            HPLoseTip tipData = new HPLoseTip(worldPos, loseHP);
            // Sending TIP_ACTIVE again routes this tip through OnTipActive's HPLose case.
            GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.HPLose, tipData);
        }

        //AI减血tip
        void OnEnemyTakeDamage(params object[] data)
        {
            Vector3 worldPos = (Vector3)data[0]; //tip位置
            int loseHP = (int)data[1];
            // Same conversion as the player handler.
            HPLoseTip tipData = new HPLoseTip(worldPos, loseHP);
            GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.HPLose, tipData);
        }

    }
}
