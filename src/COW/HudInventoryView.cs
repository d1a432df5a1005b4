/*
 * Gathers the main HUD's widgets into public fields so other code can drive them. The groups cover
 * system info, two action buttons, a charge bar, fishing result and flee displays, a feedback
 * prompt, a level-up notice, folded and full task lists, character stats, money, inventory slot
 * controls, scene info, a tilt-shift mask, a screen tip and a remaining-time readout. OnInit
 * overrides the base view's hook: it reads the UIItemReference on the holder and fills every field
 * through GetItem<T> with a string key. Nothing in this class assigns the fields before OnInit, so
 * any reader must wait until OnInit has run.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class HudInventoryView : UIBaseView
    {
        /// <summary>
        /// System info group: a panel holding a label and a background sprite. Because it is typed
        /// as UIPanel rather than UIWidget, NGUI gives it its own depth and draw calls.
        /// </summary>
        public UIPanel systemInfoGroup;
        public UILabel systemInfoLabel;
        public UISprite systemInfoBg;
              
        /// <summary>
        /// Typed as a plain GameObject, so through this field it exposes only its active state and
        /// transform, not widget properties such as alpha or colour.
        /// </summary>
        public GameObject containerControllerBtns;
        public UIButton btnActionA;
        public UIButton btnActionB;

        /// <summary>
        /// Charge display: a widget container, a slider whose NGUI value runs from 0 to 1, and the
        /// maxTxt sprite.
        /// </summary>
        public UIWidget chargeGroup;
        public UISlider chargeBar;
        public UISprite maxTxt;

        /// <summary>
        /// Fishing result group: an icon sprite and three labels under one widget.
        /// </summary>
        public UIWidget fishingResultGroup;
        public UISprite fishIcon;
        public UILabel fishingResultTitleLabel;
        public UILabel fishNameLabel;
        public UILabel fishSizeLabel;

        /// <summary>
        /// Feedback prompt under its own panel, with a title, a description and two buttons that
        /// are bound separately.
        /// </summary>
        public UIPanel feedbackGroup;
        public UILabel feedbackTitleLabel;
        public UILabel feedbackDescLabel;
        public UIButton btnGoToFeedback;
        public UIButton btnCancelFeedback;

        /// <summary>
        /// Level-up info: a widget with a title label and a level label.
        /// </summary>
        public UIWidget levelupInfoGroup;
        public UILabel levelUpInfoTitleLabel;
        public UILabel levelLabel;

        public GameObject container;

        /// <summary>
        /// taskContainer and taskFullContainer are separate objects, and each has its own button
        /// (btnTaskFold and btnTaskUnFold), so each pair is resolved on its own.
        /// </summary>
        public GameObject taskContainer;

        public UIButton btnTaskFold;

        public GameObject taskFullContainer;

        public UIButton btnTaskUnFold;

        /// <summary>
        /// There is one main task item and four daily task items, dailyTask0 to dailyTask3. They
        /// sit in separate fields rather than an array, so code that touches every daily task must
        /// name all four.
        /// </summary>
        public UIQuickTaskItem mainTask;

        public UIQuickTaskItem dailyTask0;

        public UIQuickTaskItem dailyTask1;

        public UIQuickTaskItem dailyTask2;

        public UIQuickTaskItem dailyTask3;

        public GameObject characterInfoGroup;

        /// <summary>
        /// Date group and its label. They are a separate object from characterInfoGroup, even
        /// though the name, level and bar fields follow in the same run.
        /// </summary>
        public GameObject dateInfoGroup;
        public UILabel dateLabel;

        public UILabel playerNameLabel;

        public UILabel lvLabel;

        /// <summary>
        /// The exp, hp and sp bars are UISliders, so each takes a 0 to 1 fraction, not a raw stat.
        /// For example, 30 of 120 HP is set as 0.25.
        /// </summary>
        public UISlider expBarSlider;

        public UISlider hpBarSlider;

        public UISlider spBarSlider;

        /// <summary>
        /// Money group with two labels, one for the total and one named changeMoneyLabel, each set
        /// separately.
        /// </summary>
        public GameObject moneyGroup;
        public UILabel moneyLabel;
        public UILabel changeMoneyLabel;

        /// <summary>
        /// Inventory controls: a selection shadow sprite, the next-group button with its own sprite
        /// and index label, the slot group object and an item name label.
        /// </summary>
        public UISprite inventorySelectedShadow;

        public UIButton btnNextGroup;

        public UILabel groupIdxLabel;

        public UISprite btnNextGroupSprite;

        public GameObject itemSlotGroup;

        public UILabel itemNameLabel;

        /// <summary>
        /// Scene info is split across currentSceneInfoGroup, which holds BtnBackToHome, and
        /// sceneInfoGroup, which holds the title, description and background. These are two fields
        /// bound by two different keys.
        /// </summary>
        public GameObject currentSceneInfoGroup;

        public UIButton BtnBackToHome;
        

        public GameObject sceneInfoGroup;
        public UILabel currentSceneInfoTitleLabel;
        public UILabel currentSceneInfoDescLabel;
        public UISprite currentSceneInfoBg;

        /// <summary>
        /// Tilt-shift mask, typed as UITexture, so it draws a texture rather than an atlas sprite.
        /// </summary>
        public UITexture tiltshiftMask;

        /// <summary>
        /// Screen tip: a widget container with a label and a background sprite.
        /// </summary>
        public UIWidget screenTipContainer;
        public UILabel tipLabel;
        public UISprite tipBg;

        /// <summary>
        /// Remaining-time group and the label that shows the value.
        /// </summary>
        public GameObject remainTimeGroup;
        public UILabel remainTimeLabel;

        /// <summary>
        /// Flee display: a widget and a slider with an NGUI 0 to 1 value.
        /// </summary>
        public UIWidget fishingFleeGroup;
        public UISlider fleeSlider;
        
        /// <summary>
        /// Resolves every field from a single UIItemReference lookup. For each call, the type
        /// argument picks the component requested and the string picks the entry. Changing a
        /// field's type means changing the type argument in its call here as well.
        /// </summary>
        protected override void OnInit(Transform holder)
        {
            // GetComponent returns null when the holder has no UIItemReference, and no check
            // follows, so every lookup below depends on that component being present on the holder
            // itself.
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            // The key string, not the field name, selects the entry. Renaming a field leaves its
            // binding unchanged, but changing the string changes which entry it receives.
            systemInfoGroup = itemReference.GetItem<UIPanel>("systemInfoGroup");
            systemInfoLabel = itemReference.GetItem<UILabel>("systemInfoLabel");
            systemInfoBg = itemReference.GetItem<UISprite>("systemInfoBg");
            containerControllerBtns = itemReference.GetItem<GameObject>("containerControllerBtns");
            btnActionA = itemReference.GetItem<UIButton>("btnActionA");
            btnActionB = itemReference.GetItem<UIButton>("btnActionB");
            chargeGroup = itemReference.GetItem<UIWidget>("chargeGroup");
            chargeBar = itemReference.GetItem<UISlider>("chargeBar");
            maxTxt = itemReference.GetItem<UISprite>("maxTxt");
            fishingResultGroup = itemReference.GetItem<UIWidget>("fishingResultGroup");
            fishIcon = itemReference.GetItem<UISprite>("fishIcon");
            fishingResultTitleLabel = itemReference.GetItem<UILabel>("fishingResultTitleLabel");
            fishNameLabel = itemReference.GetItem<UILabel>("fishNameLabel");
            fishSizeLabel = itemReference.GetItem<UILabel>("fishSizeLabel");
            feedbackGroup = itemReference.GetItem<UIPanel>("feedbackGroup");
            feedbackTitleLabel = itemReference.GetItem<UILabel>("feedbackTitleLabel");
            feedbackDescLabel = itemReference.GetItem<UILabel>("feedbackDescLabel");
            btnGoToFeedback = itemReference.GetItem<UIButton>("btnGoToFeedback");
            btnCancelFeedback = itemReference.GetItem<UIButton>("btnCancelFeedback");
            levelupInfoGroup = itemReference.GetItem<UIWidget>("levelupInfoGroup");
            levelUpInfoTitleLabel = itemReference.GetItem<UILabel>("levelUpInfoTitleLabel");
            levelLabel = itemReference.GetItem<UILabel>("levelLabel");
            container = itemReference.GetItem<GameObject>("container");
            taskContainer = itemReference.GetItem<GameObject>("taskContainer");
            btnTaskFold = itemReference.GetItem<UIButton>("btnTaskFold");
            taskFullContainer = itemReference.GetItem<GameObject>("taskFullContainer");
            btnTaskUnFold = itemReference.GetItem<UIButton>("btnTaskUnFold");
            // The task entries are requested as UIQuickTaskItem, so the registered objects must
            // expose that component.
            mainTask = itemReference.GetItem<UIQuickTaskItem>("mainTask");
            dailyTask0 = itemReference.GetItem<UIQuickTaskItem>("dailyTask0");
            dailyTask1 = itemReference.GetItem<UIQuickTaskItem>("dailyTask1");
            dailyTask2 = itemReference.GetItem<UIQuickTaskItem>("dailyTask2");
            dailyTask3 = itemReference.GetItem<UIQuickTaskItem>("dailyTask3");
            characterInfoGroup = itemReference.GetItem<GameObject>("characterInfoGroup");
            dateInfoGroup = itemReference.GetItem<GameObject>("dateInfoGroup");
            dateLabel = itemReference.GetItem<UILabel>("dateLabel");
            playerNameLabel = itemReference.GetItem<UILabel>("playerNameLabel");
            lvLabel = itemReference.GetItem<UILabel>("lvLabel");
            expBarSlider = itemReference.GetItem<UISlider>("expBarSlider");
            hpBarSlider = itemReference.GetItem<UISlider>("hpBarSlider");
            spBarSlider = itemReference.GetItem<UISlider>("spBarSlider");
            moneyGroup = itemReference.GetItem<GameObject>("moneyGroup");
            moneyLabel = itemReference.GetItem<UILabel>("moneyLabel");
            changeMoneyLabel = itemReference.GetItem<UILabel>("changeMoneyLabel");
            inventorySelectedShadow = itemReference.GetItem<UISprite>("inventorySelectedShadow");
            btnNextGroup = itemReference.GetItem<UIButton>("btnNextGroup");
            groupIdxLabel = itemReference.GetItem<UILabel>("groupIdxLabel");
            btnNextGroupSprite = itemReference.GetItem<UISprite>("btnNextGroupSprite");
            itemSlotGroup = itemReference.GetItem<GameObject>("itemSlotGroup");
            itemNameLabel = itemReference.GetItem<UILabel>("itemNameLabel");
            currentSceneInfoGroup = itemReference.GetItem<GameObject>("currentSceneInfoGroup");
            // The key keeps the capital B of BtnBackToHome, matching the field as declared.
            BtnBackToHome = itemReference.GetItem<UIButton>("BtnBackToHome");
            sceneInfoGroup = itemReference.GetItem<GameObject>("sceneInfoGroup");
            currentSceneInfoTitleLabel = itemReference.GetItem<UILabel>("currentSceneInfoTitleLabel");
            currentSceneInfoDescLabel = itemReference.GetItem<UILabel>("currentSceneInfoDescLabel");
            currentSceneInfoBg = itemReference.GetItem<UISprite>("currentSceneInfoBg");
            tiltshiftMask = itemReference.GetItem<UITexture>("tiltshiftMask");
            screenTipContainer = itemReference.GetItem<UIWidget>("screenTipContainer");
            tipLabel = itemReference.GetItem<UILabel>("tipLabel");
            tipBg = itemReference.GetItem<UISprite>("tipBg");
            remainTimeGroup = itemReference.GetItem<GameObject>("remainTimeGroup");
            remainTimeLabel = itemReference.GetItem<UILabel>("remainTimeLabel");
            fishingFleeGroup = itemReference.GetItem<UIWidget>("fishingFleeGroup");
            // This is the last binding. Any field added to the class stays unassigned until a
            // matching GetItem line is added here.
            fleeSlider = itemReference.GetItem<UISlider>("fleeSlider");
        }
    }
}
