/*
 * Shows the match clock on the HUD by observing the match UI model. It registers as an observer
 * when the UI is created, unregisters when it is destroyed, and on each time change writes the
 * match time to the view in seconds.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    internal class UIHudTimerController : UIBaseController, IUIModelDataChangeObserver
    {
        UIHudTimerViewExt m_View;
        UIModelMatch m_MatchModel;

        public static SolneZa.ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDTIMER;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIHudTimerViewExt>();
            m_View.Time.text = string.Empty;
            m_MatchModel = SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
            m_MatchModel.RegisterDataChangedNotification(this);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
            m_MatchModel.UnRegisterDataChangedNotification(this);
        }

        /// <summary>
        /// Reacts only to match model changes that carry the time flag or the all flag, then shows
        /// the current match time, kept in milliseconds, in whole seconds.
        /// </summary>
        public void OnDataChanged(SolneZa.UIBaseModel model, uint propID, params object[] param)
        {
            if (model.GetModelType() == (uint)UIModelId.Match)
            {
                if (BitArray.HasFlag(propID, (uint)(SolneZa.EMATCH_DATA_TYPE.ENM_MATCH_DATA_TYPE__TIME_MS | SolneZa.EMATCH_DATA_TYPE.ENM_MATCH_DATA_TYPE__ALL)))
                {
                    // Integer division truncates; for example, 61999 ms is shown as 61.
                    m_View.SetTime(m_MatchModel.MatchTimeMS / 1000);
                }
            }
        }

        /// <summary>
        /// Tells a model which property this observer wants: the time property for the match model,
        /// and 0 for any other model.
        /// </summary>
        public uint GetInterestedPropID(UIBaseModel model)
        {
            if (model.GetModelType() == (uint)UIModelId.Match)
                return (uint)SolneZa.EMATCH_DATA_TYPE.ENM_MATCH_DATA_TYPE__TIME_MS;
            return 0;
        }
    }
}
