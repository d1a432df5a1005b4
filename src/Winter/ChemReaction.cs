/*
 * Tracks a chemical reaction running at a workstation: its reaction ID, start and finish times,
 * and pending and finished counts. Constructing an ActiveChemReaction creates a tip holder that
 * dispatches ADD_TIP right away, so OnRemove must be called to send the matching REMOVE_TIP. The
 * tip's screen position is computed on every call by finding the workstation's box element and
 * projecting it through the local camera.
 */
using message;

using SolneZa;
using TsiU;
using COW;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Winter
{
  public class ChemReactionTipHolder : ITipInfoProvider_ChemReaction, ITipInfoProvider_Common
  {
    public ActiveChemReaction ChemReaction;
    public ChemReactionTipHolder(ActiveChemReaction chemReaction)
    {
      ChemReaction = chemReaction;

      GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ADD_TIP, ETipType.ActiveChemReaction, this);
    }

    public void Remove()
    {
      GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.REMOVE_TIP, this);
    }

    public bool TipIsValid(ETipType tipType)
    {
      // The tip is always valid, for every tip type.
      return true;
    }

    public Vector3 GetScreenSpacePosition(ETipType tipType)
    {
      BoxElement boxElement = MatchGridManager.instance.GetBoxElement(ChemReaction.WorkStationID);
      // Recomputed on each call, so the tip follows the workstation. An unknown workstation ID
      // gives a null element here.
      return GameFacade.GetLocalCamera().WorldToScreenPoint(boxElement.Position);
    }
  }

  public class ActiveChemReaction
  {
    public UInt16 WorkStationID;
    public UInt16 ChemReactionID;
    public UInt32 StartTime;
    public UInt32 FinishTime;
    public Int32 PendingCount;
    public Int32 FinishedCount;

    private ChemReactionTipHolder TipHolder;

    public ActiveChemReaction(UInt16 workStatioID, UInt16 reactionID, UInt32 startTime, UInt32 finishTime, Int32 pendingCount, Int32 finishedCount)
    {
      WorkStationID = workStatioID;
      ChemReactionID = reactionID;
      StartTime = startTime;
      FinishTime = finishTime;
      PendingCount = pendingCount;
      FinishedCount = finishedCount;

      TipHolder = new ChemReactionTipHolder(this);
    }

    public bool IsDone()
    {
      // Done means all four progress fields are zero.
      return StartTime == 0 && FinishTime == 0 && PendingCount == 0 && FinishedCount == 0;
    }

    public void OnRemove()
    {
      TipHolder.Remove();
    }
  }
}
