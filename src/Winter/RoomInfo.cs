/*
 * Scene component holding a match grid reference and a door list.
 */
using UnityEngine;

namespace Winter
{
    public class RoomInfo : MonoBehaviour
    {
        public COW.MatchGrid Grid;
        public DoorEntity[] DoorList;
    }
}
