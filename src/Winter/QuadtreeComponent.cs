/*
 * Holds one object's axis-aligned box in a quadtree, together with its owner entity, the node that
 * stores it and a visibility flag. UpdateVisibility sets the flag from a frustum-plane test of the
 * box; MarkVisible sets it directly.
 */
using UnityEngine;

namespace Winter
{
    public class QuadtreeComponent
    {
        protected QuadtreeEntity mOwner;
        protected Bounds mAABB; //组件所覆盖的区域
        protected bool mVisibility;
        protected QuadtreeNode mParentNode;

        public QuadtreeComponent(Vector3 center, Vector3 size, QuadtreeEntity owner)
        {
            mAABB = new Bounds(center, size);
            mOwner = owner;
            mVisibility = false;
        }

        public QuadtreeEntity Owner { get { return mOwner; } }

        public Bounds AABB { get { return mAABB; } set{ mAABB = value; } }

        public bool Visibility { get { return mVisibility; } set { mVisibility = value; } }

        public Vector3 Position { get { return mAABB.center; } }

        public QuadtreeNode ParentNode { get { return mParentNode; } set { mParentNode = value; } }


        public void UpdateVisibility(Plane[] planes)
        {
            mVisibility = GeometryUtility.TestPlanesAABB(planes, mAABB);
        }

        public void MarkVisible(bool visible)
        {
            mVisibility = visible;
        }
        
        public void Destroy()
        {
            // ParentNode must have been set by the tree first. The component removes itself from
            // that node, then drops both references.
            mParentNode.RemoveElement(this);

            mParentNode = null;
            mOwner = null;
        }
    }
}
