/*
 * Scene entity for one explore cell. Door and link transforms are paired by index, and the wall
 * and ground transforms have swappable materials.
 */
using SolneZa;
using COW;
using UnityEngine;

namespace Winter
{
    public class ExploreLevelCell : Entity
    {
        public Transform EntranceTF;
        public Transform ExitTF;

        public Transform[] DoorTFs;
        public Transform[] LinkTFs;

        public Transform WallTF;
        public Transform GroundTF;

        public MatchGrid LocalGrid;

        /// <summary>
        /// Opening hides the door and clears its grid blocker, then shows the link at the same
        /// index; closing does the reverse. Returns false only when index is past DoorTFs. Null
        /// door or link entries are skipped and still return true.
        /// </summary>
        public bool OpenDoor(int index, bool open = true)
        {
            if (DoorTFs.Length > index)
            {
                if (DoorTFs[index] != null)
                {
                    GridBoxBlocker blocker = DoorTFs[index].GetComponent<GridBoxBlocker>();
                    if (blocker != null)
                    {
                        blocker.SetBlock(!open);
                    }
                    DoorTFs[index].gameObject.SetActive(!open);
                }
                // Handled apart from the door, so a missing door still toggles its link.
                if (LinkTFs.Length > index && LinkTFs[index] != null)
                {
                    LinkTFs[index].gameObject.SetActive(open);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The wall material is also given to every door renderer, so doors match the wall. Without
        /// a wall renderer it returns false and the doors are left alone.
        /// </summary>
        public bool ChangeWallMaterial(Material mat)
        {
            if (WallTF == null)
            {
                return false;
            }
            Renderer renderer = WallTF.GetComponent<Renderer>();
            if (renderer == null)
            {
                return false;
            }
            renderer.material = mat;
            for (int i = 0; i < DoorTFs.Length; i++)
            {
                if (DoorTFs[i] != null)
                {
                    renderer = DoorTFs[i].GetComponent<Renderer>();
                    if (renderer != null)
                    {
                        renderer.material = mat;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// True only when the ground transform has a renderer to take the material.
        /// </summary>
        public bool ChangeGroundMaterial(Material mat)
        {
            bool isok = false;
            if (GroundTF != null)
            {
                Renderer renderer = GroundTF.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.material = mat;
                    isok = true;
                }
            }
            return isok;
        }
    }
}
