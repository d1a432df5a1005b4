/*
 * Holds the concrete tutorial steps, each a TutorialJobBase that TutorialDirector starts with
 * OnJobBegin and that finishes by calling OnJobDone. A job finishes in one of several ways: an
 * event from the game, a trigger volume, a coroutine, a UI response, or right away. Overrides of
 * OnJobDone do their own cleanup (listeners, effects, bounds, facing) before calling the base, so
 * that cleanup is finished before the director moves on. ForceStop overrides cancel work in
 * progress, such as move commands or coroutines, before the base runs. TutorialTargetTrigger links
 * a trigger volume to the player-move job that waits on it.
 */
using SolneZa;
using UnityEngine;
using COW;
using System;

namespace Winter
{
    /// <summary>
    /// Each INGAME_CAVE_ADDNEWITEM event gives the local player a new ItemID item, and the
    /// INGAME_CAVE_TUTORIALDONE event ends the job.
    /// </summary>
    public class TutorialJob_CaveWaitCatch : TutorialJobBase
    {
        public uint ItemID;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.Player_Move_Controlled;
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // Both handlers are added here and removed in OnJobDone, so they are live only while
            // this job runs.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.INGAME_CAVE_ADDNEWITEM, OnAddNewItem);
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.INGAME_CAVE_TUTORIALDONE, OnForceDone);
        }

        public override void OnJobDone()
        {
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.INGAME_CAVE_ADDNEWITEM, OnAddNewItem);
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.INGAME_CAVE_TUTORIALDONE, OnForceDone);
            base.OnJobDone();
        }

        protected void OnAddNewItem(params object[] data)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            ItemEntity item = ItemManager.instance.CreateItem(ItemID, player);
            // Only a non-negative slot index from AddItem is selected; any other result leaves the
            // selection as it was.
            int index = player.GetInventory().AddItem(item);
            if (index >= 0)
            {
                player.GetInventory().Select(index);
            }
        }

        protected void OnForceDone(params object[] data)
        {
            OnJobDone();
        }
    }

    /// <summary>
    /// Sends the local player toward Target with a move command, passing this job along with it.
    /// This class calls OnJobDone itself only when Target is missing.
    /// </summary>
    public class TutorialJob_ControlPlayerMove : TutorialJobBase
    {
        public Transform Target;
        public Vector3 FaceDirection = Vector3.forward;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.Player_Move_Controlled;
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // Without a Target the job finishes immediately, so the tutorial carries on.
            if (Target == null)
            {
                OnJobDone();
                return;
            }
            Player player = GameFacade.CurrentLocalPlayer();
            player.Command_MoveTo(Target.position,this);
        }

        public override void OnJobDone()
        {
            Player player = GameFacade.CurrentLocalPlayer();
            // The player is turned to FaceDirection when the step finishes.
            player.Forward = FaceDirection;
            base.OnJobDone();
        }

        public override void ForceStop()
        {
            Player player = GameFacade.CurrentLocalPlayer();
            // The running move command is interrupted before the base stop runs.
            player.InterruptCommand();
            base.ForceStop();
        }
    }

    /// <summary>
    /// One dialog line. Content is passed through LocManager.DoLoc. A TalkerNPCIndex of -1 makes
    /// the local player speak; any other value is an index into the director's NPC list.
    /// </summary>
    [Serializable]
    public class DialogInfo
    {
        public string Content;
        public int TalkerNPCIndex = -1;
    }

    /// <summary>
    /// Speaks each DialogContent line in order, LineInterval seconds apart, and then finishes.
    /// </summary>
    public class TutorialJob_Dialog : TutorialJobBase
    {
        public DialogInfo[] DialogContent;
        public float LineInterval = 2;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.Dialog;
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // A null or empty dialog list finishes the job at once.
            if (DialogContent == null || DialogContent.Length <= 0)
            {
                OnJobDone();
                return;
            }

            // The coroutine is started by name so that ForceStop can stop it with StopCoroutine
            // using the same string.
            StartCoroutine("DialogTick");
        }

        public override void OnJobDone()
        {
            base.OnJobDone();
        }

        System.Collections.IEnumerator DialogTick()
        {
            for (int i = 0; i < DialogContent.Length; i++)
            {
                DialogInfo content = DialogContent[i];
                string dialogLine = LocManager.instance.DoLoc(content.Content);
                if (content.TalkerNPCIndex == -1)
                {
                    Player player = GameFacade.CurrentLocalPlayer();
                    player.GSTalkLocal(dialogLine);
                }
                else
                {
                    // GetNPC returns null for an index outside the NPC list. That line is then
                    // skipped, but its wait still happens.
                    OfflineNPC npc = mDirector.GetNPC(content.TalkerNPCIndex);
                    if (npc != null)
                    {
                        npc.GSTalkLocal(dialogLine);
                    }
                }
                // The wait also follows the last line. With three lines and an interval of 2, the
                // job ends after about 6 seconds.
                yield return new WaitForSeconds(LineInterval);
            }
            OnJobDone();
        }

        public override void ForceStop()
        {
            StopCoroutine("DialogTick");
            base.ForceStop();
        }
    }

    /// <summary>
    /// Waits for one kind of interaction on the grid cell under Target, playing Target's
    /// CommonEffect as a highlight meanwhile.
    /// </summary>
    public class TutorialJob_Interaction : TutorialJobBase
    {
        public ETutorialInteraction TargetInteraction;

        public Transform Target;
        public ushort InteractDataID;   //物品DataID

        protected MatchGrid.Cell mCell;

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // If Target, its grid or its cell cannot be found, an error is logged and no listener
            // is added.
            if (Target == null)
            {
                BSLog.GeneralError("[TutorialJob_Interaction.OnJobBegin]");
                return;
            }
            MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(Target.position);
            if (grid == null)
            {
                BSLog.GeneralError("[TutorialJob_Interaction.OnJobBegin]");
                return;
            }
            mCell = grid.GetCellByPosition(Target.position);
            if (mCell == null)
            {
                BSLog.GeneralError("[TutorialJob_Interaction.OnJobBegin]");
                return;
            }
            mCell.AddEventListener(OnCellInteracted);
            CommonEffect effect = Target.GetComponent<CommonEffect>();
            effect.Play();
        }

        public void OnCellInteracted(params object[] data)
        {
            // The first event argument is read as the EInteractType of the interaction.
            EInteractType interactType = (EInteractType)data[0];
            ushort paramDataID = 0;
            // Hoeing a plant field that already holds content is treated as sowing, and the
            // content's DataID is carried along for the check below.
            if (interactType == EInteractType.OnHoe)
            {
                BoxElement currentElement = mCell.boxElement;
                if (currentElement != null)
                {
                    if (currentElement.BoxType == EBoxElementType.PlantField)
                    {
                        if (currentElement.Content != null)
                        {
                            paramDataID = currentElement.Content.DataID;
                            interactType = EInteractType.OnSow;
                        }
                    }
                }
            }

            // Only values strictly between None and Max are converted to a tutorial interaction.
            if(interactType >= EInteractType.Max || interactType <= EInteractType.None)
            {
                BSLog.GeneralError("[TutorialJob_Interaction.OnCellInteracted]");
                return;
            }

            // The cast works on numeric value, so each ETutorialInteraction value has to line up
            // with the EInteractType value of the same number.
            ETutorialInteraction tutorialInteraction = (ETutorialInteraction)interactType;
            if (tutorialInteraction != TargetInteraction)
            {
                return;
            }

            // paramDataID stays 0 for every case except hoe-as-sow, so those interactions match on
            // type alone. A sow matches only when the content's DataID equals InteractDataID.
            if (InteractDataID == paramDataID || paramDataID == 0)
            {
                OnJobDone();
            }
        }

        public override void OnJobDone()
        {
            mCell.RemoveEventListener(OnCellInteracted);
            CommonEffect effect = Target.GetComponent<CommonEffect>();
            effect.Stop();
            base.OnJobDone();
        }

        public override void ForceStop()
        {
            base.ForceStop();
        }
    }

    /// <summary>
    /// Moves the NPC at index NPCID in the director's list to Target, then faces it along
    /// FaceDirection when the job ends.
    /// </summary>
    public class TutorialJob_NPCMove : TutorialJobBase
    {
        public Transform Target;
        public Vector3 FaceDirection = Vector3.forward;
        public int NPCID = -1;
        protected OfflineNPC mNpc;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.NPC_Move;
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);

            // GetNPC checks the range, so an invalid NPCID finishes the job at once.
            mNpc = mDirector.GetNPC(NPCID);
            if (mNpc == null)
            {
                OnJobDone();
                return;
            }

            mNpc = mDirector.GetNpc(NPCID);
            mNpc.Command_MoveTo(Target.position, this);
        }

        public override void OnJobDone()
        {
            if (mNpc != null)
            {
                mNpc.Forward = FaceDirection;
            }
            base.OnJobDone();
        }

        public override void ForceStop()
        {
            if (mNpc != null)
            {
                // The NPC's movement is stopped before the base stop runs.
                mNpc.InterruptMoving();

            }
            base.ForceStop();
        }
    }

    /// <summary>
    /// Finishes when the player enters Target. Target's Activate calls OnJobDone on the job linked
    /// to it. BoundsGO, if set, is active only while the job runs.
    /// </summary>
    public class TutorialJob_PlayerMove : TutorialJobBase
    {
        public TutorialTargetTrigger Target;
        public Vector3 FaceDirection = Vector3.forward;
        public GameObject BoundsGO;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.Player_Move;
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // The job is linked before the trigger is enabled, so an activation always has a job
            // to finish.
            Target.TutorialJob = this;
            Target.Enable();

            if (BoundsGO != null)
                BoundsGO.SetActive(true);
        }

        public override void OnJobDone()
        {
            // Disable also clears the trigger's job link, so later activations do nothing.
            Target.Disable();

            Player player = GameFacade.CurrentLocalPlayer();
            player.Forward = FaceDirection;
            if (BoundsGO != null)
                BoundsGO.SetActive(false);

            base.OnJobDone();
        }

        public override void ForceStop()
        {
            base.ForceStop();
        }
    }

    /// <summary>
    /// Runs a single RemoteConsole command through reflection and finishes at once.
    /// </summary>
    public class TutorialJob_RCommand : TutorialJobBase
    {
        public string Command;
        
        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.RCommand;
        }

        void OnUIJobDone(params object[] data)
        {
            OnJobDone();
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);
            // The string is split at the first space only. For "give 12 3", the handle is "give"
            // and the param is "12 3".
            string[] commands = Command.Split(" ".ToCharArray(), 2);
            string handleName = commands[0].ToLower();
            string param = commands.Length > 1 ? commands[1] : string.Empty;

            {
                System.Type myType = typeof(RemoteConsole);
                // The method is looked up as "Cmd" plus the handle, ignoring case, among
                // non-public instance methods, and is invoked with the one string argument.
                var method = myType.GetMethod("Cmd" + handleName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance);
                object[] pram = { param };
                method.Invoke(RemoteConsole.instance, pram);
            }
            // The job finishes inside OnJobBegin, straight after the command runs.
            OnJobDone();
        }

        public override void OnJobDone()
        {
            base.OnJobDone();
        }
    }

    /// <summary>
    /// Asks the UI to show an operation with a tip and an image index, then waits for the
    /// INGAME_TUTORIAL_GetRespond event.
    /// </summary>
    public class TutorialJob_UIOperation : TutorialJobBase
    {
        public ETUT_UIOperation UIOperation;
        public string TipOnUI;
        public int ImageIndex;

        public override ETutorialJobType GetJobType()
        {
            return ETutorialJobType.UI_Event;
        }

        void OnUIJobDone(params object[] data)
        {
            OnJobDone();
        }

        public override void OnJobBegin(TutorialDirector director)
        {
            // The listener is added before the SetUIOperation dispatch, so a response sent while
            // that dispatch is handled is not missed.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.INGAME_TUTORIAL_GetRespond, OnUIJobDone);
            base.OnJobBegin(director);

            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.INGAME_TUTORIAL_SetUIOperation, UIOperation, TipOnUI, ImageIndex);
        }

        public override void OnJobDone()
        {
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent(EventID.INGAME_TUTORIAL_GetRespond, OnUIJobDone);
            base.OnJobDone();
        }
    }

    /// <summary>
    /// Waits TimeInSec seconds; a value of zero or less finishes the job at once.
    /// </summary>
    public class TutorialJob_WaitSeconds : TutorialJobBase
    {
        public float TimeInSec;

        public override void OnJobBegin(TutorialDirector director)
        {
            base.OnJobBegin(director);

            if (TimeInSec > 0)
            {
                StartCoroutine(TickInterval(TimeInSec));
            }
            else
            {
                OnJobDone();
            }
        }

        public override void OnJobDone()
        {
            base.OnJobDone();
        }

        System.Collections.IEnumerator TickInterval(float time)
        {
            yield return new WaitForSeconds(time);
            OnJobDone();
        }
    }

    /// <summary>
    /// A trigger volume for TutorialJob_PlayerMove. Enable and Disable set mActive and play or stop
    /// the effect, and Activate forwards to the linked job.
    /// </summary>
    public class TutorialTargetTrigger : TriggerBase
    {
        public TutorialJobBase TutorialJob;
        public CommonEffect effect;

        protected override void OnStart()
        {
            base.OnStart();
            // mActive is set to false after base.OnStart, so the trigger stays off until a job
            // enables it.
            mActive = false;
        }

        public override void Activate()
        {
            // With no linked job, an activation does nothing.
            if (TutorialJob != null)
            {
                TutorialJob.OnJobDone();
            }
        }

        public void Enable()
        {
            mActive = true;
            effect.Play();
        }

        public void Disable()
        {
            mActive = false;
            effect.Stop();
            // Clearing the link makes any later Activate a no-op.
            TutorialJob = null;
        }
    }
}
