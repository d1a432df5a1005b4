/*
 * Empty common base for the player behaviour action leaves.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    class BEV_Base : TBTActionLeaf
    {


    }
}
