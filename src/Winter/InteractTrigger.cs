/*
 * Applies InteractType to a set of BoxElements when activated. Once InitOnlineTargets has run,
 * targets are GlobalUniqueIDs resolved through MatchGridManager. Otherwise they are the boxes in
 * InteractTargetsReal, which is filled by FillBoxElement when scene placeholders are replaced by
 * spawned boxes. The editor list InteractTargets only links this trigger as a source at
 * StartSceneSpawn. A box that dies calls UnlinkTarget, which leaves a 0 or null slot that Activate
 * prunes.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneZa;
using TsiU;
using COW;
using message;

namespace Winter
{
    public class InteractTrigger : TriggerBase
    {
        public bool LinkSelfBox = false;
        public List<BoxElement>     InteractTargets = new List<BoxElement>();
        [HideInInspector]
        public List<BoxElement>     InteractTargetsReal = new List<BoxElement>();
		public int LocalID;
        private MatchGrid OwnerGrid;
        /// <summary>
        /// Valid only after StartSceneSpawn has set OwnerGrid.
        /// </summary>
        [HideInInspector]
        public int MapID
        {
            get
            {
                return OwnerGrid.MapID;
            }
        }
        public EInteractType InteractType;
        public bool BoxTrigger = false;
        /// <summary>
        /// Null until InitOnlineTargets runs; while non-null, Activate uses IDs instead of
        /// InteractTargetsReal. A 0 entry is an unlinked slot.
        /// </summary>
        protected new List<ushort> mOnlineTargetIDList;
        public void InitOnlineTargets(bool boxTrigger, ushort[] targetIDs)
        {
            BoxTrigger = boxTrigger;
            mOnlineTargetIDList = new List<ushort>();
            for (int i = 0; i < targetIDs.Length; i++)
            {
                mOnlineTargetIDList.Add(targetIDs[i]);
            }
        }
        /// <summary>
        /// Does nothing before InitOnlineTargets.
        /// </summary>
        public void AddTarget(ushort targetID)
        {
            if (mOnlineTargetIDList != null)
            {
                mOnlineTargetIDList.Add(targetID);
            }
        }
        protected override void OnStart()
        {
            base.OnStart();
		}

        /// <summary>
        /// Non-box triggers are registered with the save manager.
        /// </summary>
        public void StartSceneSpawn()
        {
            OwnerGrid = TsiU.TSingleton<MatchGridManager>.instance.GetMatchGridByPos(Position);
            if (!BoxTrigger)
            {
                SaveLoadManager.instance.AddInteractTrigger(this);
            }
            foreach (COW.BoxElement box in InteractTargets)
            {
                box.LinkTriggerSource(this);
            }
        }
        /// <summary>
        /// Linking first lets the box unlink this trigger when it dies. Online, the interaction is
        /// also sent reliable-sequenced with the box ID, player ID and type.
        /// </summary>
        protected void TriggerBox(BoxElement box)
        {
            box.LinkTriggerSource(this);
            var holdingInteract = box.GetHoldingInteractEntity();
            holdingInteract.OnInteract(this.InteractType, Owner);
            if (GameFacade.IsOnlineGame())
            {//send online interaction event
                message.C2S_RUDP_Interaction_Item_Req req = new message.C2S_RUDP_Interaction_Item_Req()
                {
                    UniqueID = box.GlobalUniqueID,
                    OperatorID = (byte)Owner.PlayerID,
                    InteractionType = (byte)InteractType,
                    ItemDataID = 0,
                    ItemCount = 0,
                };
                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_INTERACTION_ITEM, req, (byte)ChannelType.ReliableSequenced);
            }
        }
        public override void Activate()
        {
            #region OnlineActivate
            if (mOnlineTargetIDList != null)
            {
                int index = 0;
                // The index advances only after a box is triggered; a removal shifts the next
                // entry into the same index. Example: [5, 0, 7] with box 7 missing triggers 5,
                // removes 0, then removes 7, leaving [5].
                while (index < mOnlineTargetIDList.Count)
                {
                    if (mOnlineTargetIDList[index] > 0)
                    {
                        BoxElement box = TsiU.TSingleton<COW.MatchGridManager>.instance.GetBoxElement(mOnlineTargetIDList[index]);
                        if (box != null)
                        {
                            TriggerBox(box);
                            index++;
                        }
                        else
                        {
                            mOnlineTargetIDList.RemoveAt(index);
                        }
                    }
                    else
                    {
                        mOnlineTargetIDList.RemoveAt(index);
                    }
                }
            }
            else
            {
                int index = 0;
                while (index < InteractTargetsReal.Count)
                {
                    BoxElement box = InteractTargetsReal[index];
                    if (box != null)
                    {
                        TriggerBox(box);
                        index++;
                    }
                    else
                    {
                        InteractTargetsReal.RemoveAt(index);
                    }
                }
            }
            #endregion
        }
        public void FillBoxElement(BoxElement boxReal)
        {
            InteractTargetsReal.Add(boxReal);
        }
        /// <summary>
        /// The ID list is checked first, and only the first occurrence there is set to 0; otherwise
        /// the real-target slot is set to null.
        /// </summary>
        public void UnlinkTarget(BoxElement box)
        {
            if (mOnlineTargetIDList != null && mOnlineTargetIDList.Contains(box.GlobalUniqueID))
            {
                var index = mOnlineTargetIDList.IndexOf(box.GlobalUniqueID);
                if (index >= 0)
                {
                    mOnlineTargetIDList[index] = 0;
                }
            }
            else if (InteractTargetsReal.Contains(box))
            {
                var index = InteractTargetsReal.IndexOf(box);
                InteractTargetsReal[index] = null;
            }
        }
        public void ClearEditorBoxes()
        {
            InteractTargets.Clear();
        }
    }
}
