/*
 * Spawns a random number of monsters around the spawner's position on the match grid, once per
 * start, when the game is not online. A weighted list of interact IDs can be registered with
 * AddMonster or AddMonsters before start. Without that list, every spawn uses the spawner's own
 * InteractID at the stage named by InitStageName, whose index OnStart resolves. OnStart defers to
 * a coroutine that waits to the end of the frame and then calls SpawnMonsterLocal. That method
 * finds the grid, picks the count, and for each monster asks GetRandomAvailablePosition for a free
 * cell before SpawnOneMonster places it through BarnManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using SolneZa;
using COW;


namespace Winter
{
    public class MonsterSpawner : SolneZa.Entity
    {
        public ushort InteractID = InteractEntity.InvalidID;
        public string InitStageName;
        public int MaxCount;
        public int MinCount;
        public float SpawnRadius;
        protected COW.MatchGrid mGrid;
        /// <summary>
        /// Stays -1 when InitStageName matches none of the stage names, or when a weighted list was
        /// registered before OnStart so the lookup is skipped.
        /// </summary>
        protected int mInitStageIndex = -1;
        protected List<int> mInteractIDs;
        /// <summary>
        /// Parallel to mInteractIDs: entry i is the chance weight of entry i there, so the two
        /// lists are added to and cleared together.
        /// </summary>
        protected List<float> mSpawnWeight;

        ///
        /// Add a monster to spawner
        /// <param name="interactID">Interact ID</param>
        /// <param name="weight">The probability that the monster will be spawned.
        /// Note: this value must between [0, 1]
        /// </param>
        public void AddMonster(int interactID, float weight)
        {
            // Both lists are created together, so a null check on one covers the other.
            if(mInteractIDs == null)
            {
                mInteractIDs = new List<int>();
                mSpawnWeight = new List<float>();
            }

            mInteractIDs.Add(interactID);
            mSpawnWeight.Add(weight);
        }

        /// ! Note: this method should not combine with the AddMonster(int interactID, float weight)
        public void AddMonsters(uint[] interactIDs, float[] weights)
        {
            if(mInteractIDs == null)
            {
                mInteractIDs = new List<int>();
                mSpawnWeight = new List<float>();
            }

            // Reads weights by the same index, so weights needs at least as many entries as
            // interactIDs.
            for(int i=0; i<interactIDs.Length; ++i)
            {
                mInteractIDs.Add((int)interactIDs[i]);
                mSpawnWeight.Add(weights[i]);
            }
        }

        public void ClearSpawner()
        {
            mInteractIDs.Clear();
            mSpawnWeight.Clear();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The stage lookup only matters for the single-ID path in SpawnOneMonster, so it is
            // skipped once a weighted list exists.
            if(mInteractIDs == null)
            {
                string[] stageNames = InteractEntityManager.Instance().GetStageNames(InteractID);
                for(int i=0; i<stageNames.Length; ++i)
                {
                    // Names compare by exact string equality, and the first match wins.
                    if(stageNames[i] == InitStageName)
                    {
                        mInitStageIndex = i;
                        break;
                    }
                }
            }

            // Online game is launced by server script
            if(!COW.GameFacade.IsOnlineGame())
                StartCoroutine(SpawnCoroutine());
        }

        private IEnumerator SpawnCoroutine()
        {
            // Waiting for a frame to let all the other items be ready
            yield return new WaitForEndOfFrame();

            SpawnMonsterLocal();
        }

        protected void SpawnMonsterLocal()
        {
            if(mGrid == null)
            {
                // Resolved once from the spawner's position and cached; with no grid there, the
                // spawn is abandoned.
                mGrid = MatchGridManager.instance.GetMatchGridByPos(this.Position);
            }

            if(mGrid == null)
                return;

            // The int overload excludes its upper bound, hence the +1: MinCount 2 and MaxCount 4
            // give 2, 3 or 4.
            int count = UnityEngine.Random.Range(this.MinCount, this.MaxCount + 1);

            for(int i=0; i<count; ++i)
            {
                Vector3 t = Vector3.zero;
                // A monster whose position search fails is skipped, so fewer than count may
                // appear.
                if(this.GetRandomAvailablePosition(ref t))
                    this.SpawnOneMonster(t);
            }
        }

        protected void SpawnOneMonster(Vector3 position)
        {
            if(mInteractIDs != null)
            {
                // Walks the cumulative weights: with weights 0.2 and 0.5 and r = 0.6, the sum
                // reaches 0.2 then 0.7, so the second monster spawns; r = 0.8 passes every sum and
                // nothing spawns for this slot.
                float r = UnityEngine.Random.Range(0f, 1f);
                float p = 0;
                for(int i=0; i<mSpawnWeight.Count; ++i)
                {
                    p += mSpawnWeight[i];
                    if(r < p)
                    {
                        BarnManager.instance.SpawnAnimal(position, EPickupType.EMonster, (ushort)mInteractIDs[i], 15, 1, -1);
                        break;
                    }
                }
            }
            else
                BarnManager.instance.SpawnAnimal(position, EPickupType.EMonster, this.InteractID, mInitStageIndex, 1, -1);
        }

        protected bool GetRandomAvailablePosition(ref Vector3 pos)
        {
            // Picks a uniform angle around the Y axis and a distance up to SpawnRadius, giving a
            // first candidate on the XZ plane.
            float angle = UnityEngine.Random.Range(0f, 360f);
            Vector3 forward = Quaternion.Euler(0, angle, 0) * Vector3.forward;
            float dist = UnityEngine.Random.Range(0, this.SpawnRadius);

            pos = this.Position + forward * dist; 

            // Each miss (no cell there, or a blocker in it) moves the candidate one cell along +X
            // or -Z at random, for at most ten tries; on failure pos is left at the last
            // candidate.
            const int tryLimit = 10;
            for(int i=0; i<tryLimit; ++i)
            {
                // mGrid must already be set, as SpawnMonsterLocal does before calling this.
                MatchGrid.Cell c = mGrid.GetCellByPosition(pos);
                if(c != null)
                {
                    if(c.boxElement == null || !c.boxElement.IsBlocker)
                        return true;
                }

                int delta = UnityEngine.Random.Range(0, 2);
                if(delta == 0)
                    pos += mGrid.CellSize * Vector3.right;
                else
                    pos -= mGrid.CellSize * Vector3.forward;
            }

            return false;
        }
    }
}
