/*
 * Builds a quadtree over a square area and culls its contents against a camera frustum. The
 * constructor only stores parameters, and Spawn must run before AddComponentToTree,
 * RefreshRootLeaf or UpdateVisibility, all of which use the root it creates. UpdateVisibility
 * computes the camera's planes, keeps them in a static cache shared by all managers and passes
 * them down the tree. FrustumAABBIntersect classifies a box against six planes as inside, outside
 * or intersecting.
 */
using UnityEngine;
using SolneZa;

namespace Winter
{
    public class QuadtreeManager
    {
        /// <summary>
        /// Null until some manager's UpdateVisibility runs. After that, GetFrustumPlanes returns
        /// the latest planes from whichever manager computed them.
        /// </summary>
        protected static Plane[] mFrustumPlanesCache = null;
        protected QuadtreeNode mRoot;
        protected float mSize;
        protected float mHeight;
        protected float mMinNodeSize;
        protected int mMaxLevel;
        protected Vector3 mPosition = Vector3.zero;

        public QuadtreeManager(float size, float height, float minSize, int maxLevel, Vector3 pos)
        {
            mSize = size;
            mHeight = height;
            mMinNodeSize = minSize;
            mMaxLevel = maxLevel;
            mPosition = pos;
        }

        /// <summary>
        /// 获取视景体的六个面
        /// </summary>
        /// <returns>视景体在世界坐标系中的六个面，0-left，1-right，2-bottom，3-top，4-near，5-far</returns>
        public static Plane[] GetFrustumPlanes()
        {
            return mFrustumPlanesCache;
        }

        /// <summary>
        /// 判断AABB和视景体的相交性
        /// </summary>
        /// <param name="frustumPlanes">视景体的六个面 0-left，1-right，2-bottom，3-top，4-near，5-far</param>
        /// <param name="aabb">AABB包围盒</param>
        /// <returns>EIntersection 结果</returns>
        public static EIntersection FrustumAABBIntersect(Plane[] planes, Bounds aabb)
        {
            EIntersection result = EIntersection.EInside;//假设包围体包围了视景体

            // For each plane, p becomes the box corner furthest along the normal and n the corner
            // furthest against it.
            for (int i = 0; i < 6; ++i)
            {
                Vector3 p, n;
                //判断AABB在该平面的哪一边，n表示AABB上测试点（负端点/正端点）
                if (planes[i].normal.x < 0.0f)
                {
                    p.x = aabb.min.x;
                    n.x = aabb.max.x;
                }
                else
                {
                    p.x = aabb.max.x;
                    n.x = aabb.min.x;
                }
                if (planes[i].normal.y < 0.0f)
                {
                    p.y = aabb.min.y;
                    n.y = aabb.max.y;
                }
                else
                {
                    p.y = aabb.max.y;
                    n.y = aabb.min.y;
                }
                if (planes[i].normal.z < 0.0f)
                {
                    p.z = aabb.min.z;
                    n.z = aabb.max.z;
                }
                else
                {
                    p.z = aabb.max.z;
                    n.z = aabb.min.z;
                }

                //判断相交性，法向取反，相当于求到负半空间的距离
                if (-planes[i].distance + Vector3.Dot(-planes[i].normal, p) > 0.0f)
                {//正端点平行测试，如果在面的外面，就是分离的
                    return EIntersection.EOutside;
                }

                // Otherwise, if n lies on the negative side or on the plane, the box straddles
                // this plane. A box stays EInside only if no plane flags it.
                if (-planes[i].distance + Vector3.Dot(-planes[i].normal, n) >= 0.0f)
				{//负端点和面平行的测试，一定在里面，但可能在面上，所以可能相交
					result = EIntersection.EIntersect;
				}
            }

            return result;
        }

        public void Spawn()
        {
            Vector3 size = new Vector3(mSize, mHeight, mSize);
            mRoot = new QuadtreeNode(mPosition, size, 0);
            // The root box measures mSize by mHeight by mSize, and minSize and maxLevel are handed
            // to Divide as its limits.
            mRoot.Divide(mMinNodeSize, mMaxLevel);
        }

        public void AddComponentToTree(QuadtreeComponent component)
        {
            mRoot.SettleDownComponent(component);
        }

        public void RefreshRootLeaf()
        {
            mRoot.RefreshLeaf();
        }

        public void UpdateVisibility(Camera cam)
        {
            mFrustumPlanesCache = GeometryUtility.CalculateFrustumPlanes(cam);
            mRoot.UpdateVisibility(mFrustumPlanesCache);
        }
    }
}
