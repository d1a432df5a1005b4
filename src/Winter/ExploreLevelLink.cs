/*
 * Scene entity for a link piece, holding its local grid and ground transform.
 */
using SolneZa;
using TsiU;
using COW;
using UnityEngine;


namespace Winter
{
    public class ExploreLevelLink : Entity
    {
        public MatchGrid LocalGrid;
        public Transform GroundTF;
    }
}
