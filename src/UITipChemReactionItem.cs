/*
 * Shows the progress of one work station's chemical reaction queue as a tip: a slider, the
 * remaining time, a finished/total count and the target item. setChemReactionDat must be called
 * before anything is drawn, and it fixes the station and reaction ids from the first data it
 * receives. The CHEM_REACTION_CHANGED handler is registered in init and unregistered on hide
 * completion or destroy. It restarts the local clock and refreshes the count and target. OnUpdate
 * then interpolates progress each frame from that local clock against the reaction's start and
 * finish times.
 */
using System;
using UnityEngine;
using DG.Tweening;
using SolneZa;
using TsiU;
using COW;
using Winter;

public class UITipChemReactionItem : UITipTextItem
{
    /// <summary>
    /// Time.time at which the current item's local timing began; -1 means no clock has been started
    /// yet.
    /// </summary>
    private float _activeChemReactionLocalStartTime = -1;

    private UISlider chemReactionInProgressSlider = null;
    private UILabel targetItemNameLabel = null;
    private UISprite targetItemIcon = null;
    private UILabel chemReactionCountLabel = null;
    private UILabel remainTimeLabel = null;
    private UISprite chemReactionBgComplete = null;
    private UISprite chemReactionBgNotComplete = null;

    private ActiveChemReaction _currentActiveChemReaction = null;
    private ushort _currentWorkStationID = 0;
    private ushort _currentChemReactionID = 0;
    private ChemReactionData _currentCRData = null;
    private COW.Player _currentPlayer = null;
    /// <summary>
    /// Pending count seen at the last change event. It is compared with the new count to detect
    /// that the queue advanced.
    /// </summary>
    private int _lastQueueCount = 0;

    public override void init()
    {
        base.init();
        UIItemReference uiIR = this.GetComponent<UIItemReference>();
        if (uiIR != null)
        {
            this.chemReactionInProgressSlider = uiIR.GetItem<UISlider>("chemReactionInProgressSlider");
            this.targetItemNameLabel = uiIR.GetItem<UILabel>("targetItemNameLabel");
            this.targetItemIcon = uiIR.GetItem<UISprite>("targetItemIcon");
            this.chemReactionCountLabel = uiIR.GetItem<UILabel>("chemReactionCountLabel");
            this.remainTimeLabel = uiIR.GetItem<UILabel>("remainTimeLabel");
            this.chemReactionBgComplete = uiIR.GetItem<UISprite>("chemReactionBgComplete");
            this.chemReactionBgNotComplete = uiIR.GetItem<UISprite>("chemReactionBgNotComplete");
        }

        GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.CHEM_REACTION_CHANGED, OnChemReactionChanged);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Nothing is drawn until setChemReactionDat has supplied data with non-zero station and
        // reaction ids.
        if (_currentActiveChemReaction != null && _currentWorkStationID > 0 && _currentChemReactionID > 0)
        {
            int pendingLeft = 0;
            float remainTime = 0;
            
            // When both times are set, an item is running; it is counted as the extra pendingLeft
            // in the total.
            if (_currentActiveChemReaction.FinishTime > 0 && _currentActiveChemReaction.StartTime > 0)
            {
                pendingLeft = 1;
                float totalTime = _currentActiveChemReaction.FinishTime - _currentActiveChemReaction.StartTime;
                // When ServerTimeOnCreationInSeconds is at or before StartTime, progress is local
                // elapsed time over total time. For example, with total 60 and local elapsed
                // 12.34, the slider shows 0.2057 and the remaining time is Round(476.6)/10 = 47.7.
                if (_currentPlayer.ServerTimeOnCreationInSeconds <= _currentActiveChemReaction.StartTime)
                {
                    chemReactionInProgressSlider.value = (Time.time - this._activeChemReactionLocalStartTime) / totalTime;
                    remainTime = Mathf.Round((totalTime - (Time.time - _activeChemReactionLocalStartTime)) * 10) / 10;
                }
                else
                {
                    // Otherwise, the fraction that had elapsed by ServerTimeOnCreationInSeconds is
                    // added to the local progress. The remaining time then counts down from finish
                    // time minus that time.
                    float oldProgess = (_currentPlayer.ServerTimeOnCreationInSeconds
                                      - _currentActiveChemReaction.StartTime) / totalTime;
                    float localTotalTime = _currentActiveChemReaction.FinishTime
                                         - _currentPlayer.ServerTimeOnCreationInSeconds;
                    chemReactionInProgressSlider.value = oldProgess
                                                      + (Time.time - this._activeChemReactionLocalStartTime)
                                                        / totalTime;
                    remainTime = Mathf.Round((localTotalTime - (Time.time - _activeChemReactionLocalStartTime)) * 10) / 10;
                }
            }
            // This branch is also reached when no item is running, because remainTime stays 0, so
            // the finish text and the complete background appear.
            if (remainTime <= 0)
            {
                remainTimeLabel.text = TSingleton<LocManager>.instance.DoLoc("UITXT_CHEM_REACTION_FINISH");
                this.chemReactionBgComplete.gameObject.SetActive(true);
            }
            else
            {
                this.chemReactionBgComplete.gameObject.SetActive(false);
                remainTimeLabel.text = this.GetTimeStringBySeconds(remainTime);
            }
            // The total is finished plus pending plus the running item: 2 finished, 3 pending and
            // one running shows "2 / 6".
            chemReactionCountLabel.text = _currentActiveChemReaction.FinishedCount.ToString() + " / "
                                        + (pendingLeft + _currentActiveChemReaction.PendingCount
                                        + _currentActiveChemReaction.FinishedCount).ToString();
        }
    }

    private string GetTimeStringBySeconds(float seconds)
    {
        // Shows at most two units and drops seconds once hours or minutes appear: 3725 gives
        // "1h2m", 90 gives "1m" and 45 gives "45s".
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
        bool highUnitAvailiable = false;
        string ret = string.Empty;
        if (ts.Hours > 0)
        {
            ret += (int)ts.TotalHours + "h";
            highUnitAvailiable = true;
        }
        if (ts.Minutes > 0 || highUnitAvailiable)
        {
            ret += ts.Minutes + "m";
            highUnitAvailiable = true;
        }
        if (!highUnitAvailiable)
        {
            ret += ts.Seconds + "s";
        }
        return ret;
    }

    public void setChemReactionDat(ActiveChemReaction crDat)
    {
        this._currentActiveChemReaction = crDat;
        // Station and reaction ids are taken only from the first data. Later calls replace the
        // reaction object and the config data but keep those ids.
        if (this._currentWorkStationID == 0)
        {
            this._currentWorkStationID = this._currentActiveChemReaction.WorkStationID;
            this._currentChemReactionID = this._currentActiveChemReaction.ChemReactionID;
        }
        if (this._currentPlayer == null)
        {
            this._currentPlayer = GameFacade.CurrentLocalPlayer();
        }
        this._currentCRData = TSingleton<ConfigDataManager>.instance.GetDataItemById<ChemReactionData>(this._currentActiveChemReaction.ChemReactionID);
    }

    private void OnChemReactionChanged(params object[] data)
    {
        // The first argument must be a boxed ushort, or the unboxing cast throws. Events for other
        // stations are ignored.
        ushort workStationID = (ushort)data[0];
        if (this._currentActiveChemReaction != null && workStationID == _currentWorkStationID)
        {
            int pendingLeft = 0;
            // An empty queue with nothing finished counts one item as running and starts the clock
            // now.
            if (_currentActiveChemReaction.PendingCount == 0 && _currentActiveChemReaction.FinishedCount == 0)
            {
                pendingLeft = 1;
                _activeChemReactionLocalStartTime = Time.time;
            }
            else
            {
                // A shorter queue means the next item started, or no clock is set yet, so the local
                // clock restarts.
                if (this._lastQueueCount > _currentActiveChemReaction.PendingCount
                    || _activeChemReactionLocalStartTime < 0)
                {
                    _activeChemReactionLocalStartTime = Time.time;
                }
            }
            _lastQueueCount = _currentActiveChemReaction.PendingCount;
            chemReactionCountLabel.text = _currentActiveChemReaction.FinishedCount.ToString() + " / "
                                        + (pendingLeft + _currentActiveChemReaction.PendingCount
                                        + _currentActiveChemReaction.FinishedCount).ToString();
            // The target name and icon come from the config's TargetID, looked up as a shop item.
            if (_currentCRData != null)
            {
                ItemDataBase itemTarget = ShopManager.Instance.GetItemBase((uint)_currentCRData.TargetID);
                targetItemNameLabel.text = itemTarget.GetLocalizedName();
                targetItemIcon.spriteName = itemTarget.Icon;
            }
        }
    }

    /// <summary>
    /// The handler is unregistered on both hide completion and destroy, so it stops receiving
    /// events in either case.
    /// </summary>
    protected override void onTipHideComplete()
    {
        GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.CHEM_REACTION_CHANGED, OnChemReactionChanged);
        base.onTipHideComplete();
    }

    protected override void OnDestroy()
    {
        GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.CHEM_REACTION_CHANGED, OnChemReactionChanged);
        base.OnDestroy();
    }
}
