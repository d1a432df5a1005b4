using System.Collections.Generic;
using UnityEngine;

namespace Winter
{
    /// <summary>
    /// A box of the quadtree (split in x and z). A component settles in the deepest node whose
    /// box holds it whole; visibility is decided per node against the camera frustum and only
    /// tested per component where the frustum cuts a node.
    /// </summary>
    public class QuadtreeNode
    {
        protected Bounds mBounds;
        protected int mLevel;
        protected QuadtreeNode[] mChildren;
        protected List<QuadtreeComponent> mElements = new List<QuadtreeComponent>();
        /// <summary>False when neither this node nor any child holds a component.</summary>
        protected bool mHasElements;

        public QuadtreeNode(Vector3 center, Vector3 size, int level)
        {
            mBounds = new Bounds(center, size);
            mLevel = level;
        }

        /// <summary>Splits into four until maxLevel or until a child would be under minSize.</summary>
        public void Divide(float minSize, int maxLevel)
        {
            Vector3 size = mBounds.size;
            if (mLevel >= maxLevel || size.x * 0.5f < minSize || size.z * 0.5f < minSize)
            {
                return;
            }
            Vector3 childSize = new Vector3(size.x * 0.5f, size.y, size.z * 0.5f);
            mChildren = new QuadtreeNode[4];
            for (int i = 0; i < 4; i++)
            {
                Vector3 c = mBounds.center;
                c.x += (i % 2 == 0 ? -0.25f : 0.25f) * size.x;
                c.z += (i / 2 == 0 ? -0.25f : 0.25f) * size.z;
                mChildren[i] = new QuadtreeNode(c, childSize, mLevel + 1);
                mChildren[i].Divide(minSize, maxLevel);
            }
        }

        public void SettleDownComponent(QuadtreeComponent component)
        {
            if (mChildren != null)
            {
                foreach (QuadtreeNode child in mChildren)
                {
                    if (child.HoldsInXZ(component.AABB))
                    {
                        child.SettleDownComponent(component);
                        return;
                    }
                }
            }
            mElements.Add(component);
            component.ParentNode = this;
        }

        public void RemoveElement(QuadtreeComponent component)
        {
            mElements.Remove(component);
        }

        /// <summary>Recounts which nodes hold components; returns whether this one does.</summary>
        public bool RefreshLeaf()
        {
            mHasElements = mElements.Count > 0;
            if (mChildren != null)
            {
                foreach (QuadtreeNode child in mChildren)
                {
                    if (child.RefreshLeaf())
                    {
                        mHasElements = true;
                    }
                }
            }
            return mHasElements;
        }

        public void UpdateVisibility(Plane[] planes)
        {
            EIntersection result = QuadtreeManager.FrustumAABBIntersect(planes, mBounds);
            if (result == EIntersection.EIntersect)
            {
                foreach (QuadtreeComponent c in mElements)
                {
                    c.UpdateVisibility(planes);
                }
                if (mChildren != null)
                {
                    foreach (QuadtreeNode child in mChildren)
                    {
                        child.UpdateVisibility(planes);
                    }
                }
            }
            else
            {
                MarkVisible(result == EIntersection.EInside);
            }
        }

        protected void MarkVisible(bool visible)
        {
            foreach (QuadtreeComponent c in mElements)
            {
                c.MarkVisible(visible);
            }
            if (mChildren != null)
            {
                foreach (QuadtreeNode child in mChildren)
                {
                    child.MarkVisible(visible);
                }
            }
        }

        protected bool HoldsInXZ(Bounds b)
        {
            return b.min.x >= mBounds.min.x && b.max.x <= mBounds.max.x
                && b.min.z >= mBounds.min.z && b.max.z <= mBounds.max.z;
        }
    }
}
