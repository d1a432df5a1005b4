/*
 * Runs a tutorial as a fixed sequence of job components, with the NPC components found under this
 * object. Start collects both arrays. StartAction waits for the end of the frame, spawns every
 * NPC, and then begins the jobs one at a time. Each job is started with OnJobBegin and reports
 * back through OnJobDone, which schedules the next job one frame later. After the last job, Done
 * restores HUD parts, tells FarmManager the tutorial ended, kills the NPCs and destroys this
 * object.
 */
using SolneZa;
using UnityEngine;
using System.Collections;
using COW;

namespace Winter
{
    public class TutorialDirector : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily on first use and indexed by the integer value of ETutorialType, so entry n
        /// is returned for enum value n.
        /// </summary>
        public static ResourceID[] TutorialResIDs;

        [HideInInspector]
        public ETutorialType TutorialType;

        private TutorialJobBase[] Jobs; //without disabled job
        private OfflineNPC[] NPCs; //without disabled npc

        /// <summary>
        /// Set by Done and ForceStop; once true, OnJobDone stops scheduling further jobs.
        /// </summary>
        protected bool mDone;
        /// <summary>
        /// -1 means no job is running. StartNextJob increments before use, so -1 leads to job 0.
        /// </summary>
        protected int mCurrentJobIndex = -1;

        public static ResourceID GetTutorialResID(ETutorialType tutorialType)
        {
            if (TutorialResIDs == null)
            {
                TutorialResIDs = new ResourceID[]{
                    ResourceIDDef.INGAME_TUTORIAL_0,
                    ResourceIDDef.INGAME_TUTORIAL_CAVE,
                    ResourceIDDef.INGAME_TUTORIAL_FISHING,
                    ResourceIDDef.INGAME_TUTORIAL_ANIMAL,
                    ResourceIDDef.INGAME_TUTORIAL_EGG,
                    ResourceIDDef.INGAME_TUTORIAL_SkillBook,
                    ResourceIDDef.INGAME_TUTORIAL_ENTERBIGMARKET,
                    ResourceIDDef.INGAME_TUTORIAL_HOLDWATERCAN,
                    ResourceIDDef.INGAME_TUTORIAL_HOLDAXE,
                    ResourceIDDef.INGAME_TUTORIAL_GETGOLDTREE,
                    ResourceIDDef.INGAME_TUTORIAL_OPENRANK,
                    ResourceIDDef.INGAME_TUTORIAL_ENTERFRIENDZONE,
                    ResourceIDDef.INGAME_TUTORIAL_HOLDHAMMER
                };
            }
            // There is no bounds check: an enum value at or past the thirteen entries throws
            // IndexOutOfRangeException.
            return TutorialResIDs[(int)tutorialType];
        }

        /// <summary>
        /// Indexes NPCs directly, unlike GetNPC below, which returns null for an out-of-range
        /// index.
        /// </summary>
        public OfflineNPC GetNpc(int id)
        {
            return NPCs[id];
        }

        void Start()
        {
            // The order of the child components here is the order in which the jobs run.
            Jobs = transform.GetComponentsInChildren<TutorialJobBase>();
            NPCs = transform.GetComponentsInChildren<OfflineNPC>();
        }

        //for debug
        public void ForceStartJob(string name)
        {
            for(int i = 0; i < Jobs.Length; i++)
            {
                TutorialJobBase job = Jobs[i];
                string strName = job.gameObject.name;
                if(strName == name)
                {
                    EndCurrentJob();
                    // Stepping one below the match means the next StartNextJob, which increments
                    // first, begins the named job. If several jobs share the name, the last one
                    // wins.
                    mCurrentJobIndex = i - 1;
                }
            }
        }

        public void StartAction()
        {
            StartCoroutine(Action());
        }

        IEnumerator Action()
        {
            //make sure all tutorial is inited.
            yield return new WaitForEndOfFrame();
            for(int i=0;i<NPCs.Length;i++)
            {
                NPCs[i].Spawn();
            }
            if(Jobs.Length > 0)
            {
                // Resetting to -1 makes the first StartNextJob advance to job 0. With no jobs,
                // nothing further is scheduled from here.
                mCurrentJobIndex = -1;
                StartCoroutine(StartNextJob());
            }
        }

        public void Done()
        {
            // HUD parts are restored through the first job, whichever job ran last.
            Jobs[0].RecoverHudParts();

            FarmManager.instance.EndTutorial(TutorialType);
            BSLog.GeneralLog("[TutorialDirector.Done]");
            for (int i = 0; i < NPCs.Length; i++)
            {
                NPCs[i].Die();
            }
            mDone = true;
            // Destroying the GameObject also ends the coroutines this component started.
            Destroy(gameObject);
        }

        IEnumerator StartNextJob()
        {
            // Waiting one frame lets the finishing job return from its own OnJobDone before the
            // next job's OnJobBegin runs.
            yield return null;
            mCurrentJobIndex++;
            if (mCurrentJobIndex >= Jobs.Length)
            {
                mCurrentJobIndex = -1;
                Done();
            }
            else
            {
                StartJob(mCurrentJobIndex);
            }

        }

        protected void StartJob(int index)
        {
            mCurrentJobIndex = index;
            Jobs[mCurrentJobIndex].OnJobBegin(this);
        }

        public void OnJobDone(TutorialJobBase job)
        {
            // A mismatch is only logged; the director still advances to the next index.
            if (Jobs[mCurrentJobIndex] != job)
            {
                BSLog.GeneralError("[OnJobDone]the job is not current job");
            }

            // Once Done or ForceStop has run, a late callback does not schedule another job.
            if (!mDone)
            {
                StartCoroutine(StartNextJob());
            }
        }

        public bool IsTheLastJob(TutorialJobBase job)
        {
            return job == Jobs[Jobs.Length - 1];
        }

        protected void EndCurrentJob()
        {
            // The range check makes this do nothing when no job is running (index -1).
            if (mCurrentJobIndex >= 0 && mCurrentJobIndex < Jobs.Length)
                Jobs[mCurrentJobIndex].ForceStop();
        }

        public OfflineNPC GetNPC(int index)
        {
            if (index >= 0 && index < NPCs.Length)
            {
                return NPCs[index];
            }
            return null;
        }

        public void ForceStop()
        {
            // mDone is set first, so any OnJobDone that reaches the director while the current job
            // stops does not schedule another job.
            mDone = true;
            EndCurrentJob();
            Done();
        }
    }
}
