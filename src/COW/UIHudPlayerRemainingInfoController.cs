/*
 * Shows the number of players remaining and the local player's kill count by observing the match
 * UI model. It registers with the model in OnUIInit and unregisters in OnUIDestory.
 * GetInterestedPropID subscribes to both properties as one bitmask, and OnDataChanged checks each
 * flag on its own, so one notification can update either label or both.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    class UIHudPlayerRemainingInfoController : UIBaseController, IUIModelDataChangeObserver
    {
        private UIHudPlayerRemainingInfoView m_View;
        private UIModelMatch m_MatchModel;

        public UIHudPlayerRemainingInfoController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDPLAYERREMAININGINFO;
        }
        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UIHudPlayerRemainingInfoView>();
            // Both labels read "0" until the first notification arrives.
            m_View.KillCountText.text = "0";
            m_View.RemainingCountText.text = "0";

            m_MatchModel = SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
            m_MatchModel.RegisterDataChangedNotification(this);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            m_MatchModel.UnRegisterDataChangedNotification(this);
        }

        public void OnDataChanged(UIBaseModel model, uint propID, params object[] param)
        {
            if (model.GetModelType() == (uint)UIModelId.Match)
            {

                if (BitArray.HasFlag(propID, UIModelMatch.PropID_RemainingPlayer))
                {
                    m_View.RemainingCountText.text = m_MatchModel.RemainingPlayer.ToString();
                }

                if (BitArray.HasFlag(propID, UIModelMatch.PropID_LocalPlayerKillCount))
                {
                    m_View.KillCountText.text = m_MatchModel.LocalPlayerKillCount.ToString();
                }
            }
        }

        public uint GetInterestedPropID(UIBaseModel model)
        {
            if (model.GetModelType() == (uint)UIModelId.Match)
            {
                // OR-ing the flags makes this controller receive changes to either property.
                return UIModelMatch.PropID_RemainingPlayer | UIModelMatch.PropID_LocalPlayerKillCount;
            }
            return 0;
        }
    }
}
