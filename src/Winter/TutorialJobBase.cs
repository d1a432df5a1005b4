/*
 * Base behaviour for one tutorial step, which a TutorialDirector starts and is told about when the
 * step ends. OnJobBegin remembers the director and sends three HUD lock events built from the five
 * per-part state fields. OnJobDone reports back to that director, and ForceStop stops the step's
 * coroutines before doing the same. RecoverHudParts re-enables every HUD part unless a full-screen
 * UI is open.
 */
using SolneZa;

namespace Winter
{
    // 教程子任务
    public class TutorialJobBase : UnityEngine.MonoBehaviour
    {
        protected TutorialDirector mDirector = null;
        public virtual ETutorialJobType GetJobType() { return ETutorialJobType.Invalid; }
        public virtual void OnJobBegin(TutorialDirector director)
        {
            mDirector = director;
            SolneZa.EventDispatcher evtDispatcher = COW.GameFacade.CurrentGameEventDispatcher();
            // One event is sent per target state, each carrying a mask of the parts set to that
            // state. With UseButton and MoveAxis set to Disable and the rest NotSet, the Enable
            // and Hide masks are 0 and the Disable mask is UseButton | MoveAxis. Parts left NotSet
            // appear in no mask.
            evtDispatcher.DispatchEvent((uint)EventID.HUD_PART_LOCK,
                GetHudPartFlags(COW.EHudPartState.Enable), COW.EHudPartState.Enable);
            evtDispatcher.DispatchEvent((uint)EventID.HUD_PART_LOCK,
                GetHudPartFlags(COW.EHudPartState.Disable), COW.EHudPartState.Disable);
            evtDispatcher.DispatchEvent((uint)EventID.HUD_PART_LOCK,
                GetHudPartFlags(COW.EHudPartState.Hide), COW.EHudPartState.Hide);

            // for debug
            string jobName = GetType().Name;
            SolneZa.BSLog.GeneralLog("[" + jobName + ".OnJobBegin]");
        }
        private uint GetHudPartFlags(COW.EHudPartState targetState)
        {
            uint flags = 0;
            if (UseButtonState == targetState)
                flags |= COW.HUDParts.UseButton;
            if (PickButtonState == targetState)
                flags |= COW.HUDParts.PickButton;
            if (MoveAxisState == targetState)
                flags |= COW.HUDParts.MoveAxis;
            if (InventoryState == targetState)
                flags |= COW.HUDParts.Inventory;
            if (RightSideState == targetState)
                flags |= COW.HUDParts.RightSide;

            return flags;
        }
        // 全部状态Flag（一般用于颜色回复）
        private uint GetHudPartAllFlags()
        {
            // Every bit is set so that the enable event covers all HUD parts.
            return uint.MaxValue;
        }
        // 回复颜色（当前Job开始时设置的高亮颜色会消失）
        public void RecoverHudParts()
        {
            // 全屏界面打开时不恢复
            if (COW.UIHudFullScreenBGController.IsFullScreenUIOn)
                return;

            COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.HUD_PART_LOCK,
                GetHudPartAllFlags(), COW.EHudPartState.Enable);
        }
        // 前端高亮
        public COW.EHudPartState UseButtonState = COW.EHudPartState.NotSet;
        public COW.EHudPartState PickButtonState = COW.EHudPartState.NotSet;
        public COW.EHudPartState MoveAxisState = COW.EHudPartState.NotSet;
        public COW.EHudPartState InventoryState = COW.EHudPartState.NotSet;
        public COW.EHudPartState RightSideState = COW.EHudPartState.NotSet;
        public virtual void OnJobDone()
        {
            // for debug
            string jobName = GetType().Name;
            SolneZa.BSLog.GeneralLog("[" + jobName + ".OnJobDone]");

            // Only OnJobBegin sets the director, so a job that finishes without having begun
            // reports to no one.
            if (null != mDirector)
            {
                mDirector.OnJobDone(this);
            }
        }
        public virtual void ForceStop()
        {
            // Coroutines are stopped first, so none of them keeps running after the director is
            // told the job is done.
            this.StopAllCoroutines();
            OnJobDone();
        }
    }
}
