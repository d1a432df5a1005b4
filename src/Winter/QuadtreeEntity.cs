using UnityEngine;
using SolneZa;
using DG.Tweening;
using TsiU;

namespace Winter
{
    /// <summary>
    /// Base for objects tracked by the quadtree. The default LOD is always level 0.
    /// </summary>
    public class QuadtreeEntity
    {
        protected QuadtreeComponent mQuadComponent;

        public QuadtreeComponent QuadComponent { get { return mQuadComponent; } }

        /// <summary>
        /// 检查单位自身的LOD
        /// </summary>
        /// <param name="camPos">Cam position</param>
        /// <param name="LODDistanceSqr">The squared distance of LOD</param>
        /// <returns>new level of this unit, 0 : very close 1 : level 1 ...... </returns>
        public virtual int CheckLOD(Vector3 camPos, float LODDistanceSqr)
        {
            return 0;
        }

        public virtual void Destroy()
        {
            mQuadComponent.Destroy();
        }
    }
}
