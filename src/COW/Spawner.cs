/*
 * Spawner entities register with the SpawnerManager singleton on awake and unregister on destroy,
 * and GetSpawner chooses among those currently registered.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneZa;
using TsiU;

namespace COW
{
    public class Spawner : Entity
    {
        [System.NonSerialized][UnityEngine.HideInInspector] public uint       SpawnerIndexForExport = 0;
        public int mSpawnerID = -1;
        public bool isInDoor = true;
        protected override void OnAwake()
        {
            TSingleton<SpawnerManager>.instance.Register(this);
        }
        protected override void OnOnDestroy()
        {
            TSingleton<SpawnerManager>.instance.Unregister(this);
        }
    }

    class SpawnerManager : TSingleton<SpawnerManager>
    {
        List<Spawner> mSpawners = new List<Spawner>();
        public SpawnerManager()
        {

        }
        public void Register(Spawner s)
        {
            mSpawners.Add(s);
        }
        public void Unregister(Spawner s)
        {
            mSpawners.Remove(s);
        }
        /// <summary>
        /// Returns null when none are registered. An ID of -1 gives the first registered spawner
        /// and -2 a random one. Other IDs give the first exact match, and an ID with no match falls
        /// back to a random spawner; the upper bound of the integer Random.Range is exclusive.
        /// </summary>
        public Spawner GetSpawner(int spawnerID)
        {
            if (mSpawners.Count == 0)
            {
                return null;
            }
            if (spawnerID == -1)
            {
                return mSpawners[0];
            }
            if (spawnerID == -2)
            {
                return mSpawners[UnityEngine.Random.Range(0, mSpawners.Count)];
            }
            foreach (Spawner s in mSpawners)
            {
                if (s.mSpawnerID == spawnerID)
                {
                    return s;
                }
            }
            return mSpawners[UnityEngine.Random.Range(0, mSpawners.Count)];
        }
    }
}
