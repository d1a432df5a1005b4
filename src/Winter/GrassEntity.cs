/*
 * Builds and updates the grass geometry for one rectangular block of grid cells, and gives that
 * block to a quadtree for culling and LOD. Init binds each cell of the block to this object,
 * counts the grass types of those cells, and sets the block's group type and bounds. It builds a
 * mesh of its own only for mixed blocks; a uniform block has no mesh until a cell changes, and
 * then OnCellChange copies or builds one. Geometry lives in CPU arrays laid out per cell and per
 * cluster, and the UpdateCell* and player bend methods edit them and set the dirty flag.
 * RefreshMesh then pushes the arrays into the Mesh and clears the flag.
 */
using System.Collections.Generic;
using System;
using UnityEngine;




namespace Winter
{
    public class GrassEntity : QuadtreeEntity
    {
        /// <summary>
        /// Each cell holds this many clusters, and each cluster this many triangles. That gives 12
        /// triangles, 24 vertex slots and 36 triangle indices per cell. A cluster owns 8 vertex
        /// slots, of which the writers fill only the first 6, and 12 index slots, which hold
        /// exactly its 4 triangles.
        /// </summary>
        static protected int ClusterCountEachCell = 3;
        static protected int TriangleCountEachCluster = 4;

        /// <summary>
        /// Supplies the owning grid, the cell size, the randomization limits and the shared long
        /// and short meshes that CloneMeshFromManager copies from.
        /// </summary>
        protected GrassManager mManager;
        /// <summary>
        /// Starts as the manager's default in the constructor and is replaced by RefreshGroupType.
        /// </summary>
        protected EGrassGroupType mType;
        /// <summary>
        /// Grid coordinates of the block's first cell and the block size in cells. The mesh code
        /// works in local cell coordinates 0..count-1 and adds the start values back to reach the
        /// grid.
        /// </summary>
        protected int mXStart;
        protected int mZStart;
        protected int mXCount;
        protected int mZCount;
        /// <summary>
        /// Translation to the bottom-left corner of the first cell, set in Init, so every vertex
        /// position is relative to that corner.
        /// </summary>
        protected Matrix4x4 mWorldMatrix = Matrix4x4.identity;
        /// <summary>
        /// Stays null for a block that was uniform at Init, until OnCellChange creates it.
        /// </summary>
        protected Mesh mGrassMesh;
        protected Vector3 mLBPosition = Vector3.zero;
        protected Vector3 mCenter = Vector3.zero;
        /// <summary>
        /// CPU copies of the mesh data, indexed by the per-cell layout described at
        /// ClusterCountEachCell; edits reach the Mesh only through RefreshMesh.
        /// </summary>
        protected Vector3[] mVertices;
        protected Color[] mColors;
        /// <summary>
        /// The z and w components of each entry are the bend values that the player methods move; x
        /// and y are the atlas coordinates set by the cell writers.
        /// </summary>
        protected List<Vector4> mUVList;
        protected int[] mTriangles;
        /// <summary>
        /// Number of non-null cells of each grass type in the block, set in Init and kept current
        /// by OnCellChange; RefreshGroupType compares them to cell counts.
        /// </summary>
        public int mLongCount = 0;
        public int mShortCount = 0;
        public int mNoneCount = 0;
        /// <summary>
        /// True while the arrays hold changes that RefreshMesh has not yet pushed. It starts true,
        /// so a mixed block still reads dirty after Init until its first RefreshMesh.
        /// </summary>
        protected bool mDirty = true;

        /// <summary>
        /// Only stores the block rectangle and an initial type; nothing is computed or built until
        /// Init runs.
        /// </summary>
        public GrassEntity(GrassManager manager, int xStart, int zStart, int xCount, int zCount)
        {
            mManager = manager;
            mXStart = xStart;
            mZStart = zStart;
            mXCount = xCount;
            mZCount = zCount;
			mType = (EGrassGroupType)mManager.DefaultGrassType;
		}

        public EGrassGroupType GrassType
        {
            get { return mType; }
        }

        public Mesh GrassMesh
        {
            get { return mGrassMesh; }
        }

        public Matrix4x4 WorldMatrix
        {
            get { return mWorldMatrix; }
        }

        public Vector3 LBPosition
        {
            get { return mLBPosition; }
        }

        public Vector3 Center
        {
            get { return mCenter; }
        }

        public void SetDirty()
        {
            mDirty = true;
        }

        public bool IsDirty()
        {
            return mDirty;
        }

        /// <summary>
        /// Compares squared distance from the block center to the camera, so the threshold must
        /// already be squared. Example: threshold 100 (distance 10) and the center exactly 10 away
        /// gives 100 &gt;= 100, so ELOD1; anything closer gives ELOD0.
        /// </summary>
        public override int CheckLOD(Vector3 camPos, float LODDistanceSqr)
        {
            if ((mCenter - camPos).sqrMagnitude >= LODDistanceSqr)
            {
                return (int)GrassLODType.ELOD1;
            } 
            return (int)GrassLODType.ELOD0;
        }

        /// <summary>
        /// Must run once before any mesh or player method. The order matters: cells are counted
        /// first, RefreshGroupType uses those counts, and InitGrassMesh then tests the resulting
        /// mType.
        /// </summary>
        public void Init(COW.MatchGrid matchGrid)
        {
            // The center is the midpoint between the first cell's bottom-left corner and the last
            // cell's upper-right corner. Example: corners (0,0,0) and (8,0,6) give (4,0,3).
            mLBPosition = matchGrid.GetCellBottomLeft(mXStart, mZStart);
            mCenter = matchGrid.GetCellUpperRight(mXStart + mXCount - 1, mZStart + mZCount - 1);
            mCenter = (mCenter + mLBPosition) * 0.5f;

            mWorldMatrix = Matrix4x4.Translate(mLBPosition);

            // Coordinates outside the grid return null and are skipped, so such cells are neither
            // bound nor counted.
            COW.MatchGrid.Cell cell = null;
            for (int t = mZStart; t < mZStart+ mZCount; t++)
            {
                for(int s = mXStart; s < mXStart + mXCount; s++)
                {
                    cell = matchGrid.GetCellWithGridCoord(s, t);
                    if (cell != null)
                    {
                        cell.grassGroup = this;
                        if (cell.curGrassType == EGrassType.ELong)
                        {
                            ++mLongCount;
                        }
                        else if (cell.curGrassType == EGrassType.EShort)
                        {
                            ++mShortCount;
                        }
                        else if(cell.curGrassType == EGrassType.ENone)
                        {
                            ++mNoneCount;
                        }
                    }
                }
            }
            // Must follow the counting loop and come before InitGrassMesh, which decides from
            // mType whether to build a mesh.
            RefreshGroupType();

            // The quadtree box covers the same x/z rectangle as the cells.
            Vector3 cornor1 = matchGrid.GetCellBottomLeft(mXStart, mZStart);
            Vector3 cornor2 = matchGrid.GetCellUpperRight(mXStart + mXCount - 1, mZStart + mZCount - 1);

            Vector3 center = 0.5f * (cornor1 + cornor2);
            Vector3 size = (cornor2 - cornor1);
            // The height is fixed to a one-unit slab centered at 0.5, so the box spans y from 0 to
            // 1 whatever height the grid corners have.
            center.y = 0.5f;
            size.y = 1.0f;
            mQuadComponent = new QuadtreeComponent(center, size, this);

            InitGrassMesh();
        }

        /// <summary>
        /// Uniform blocks keep mGrassMesh null and are marked clean; only mixed blocks get per-cell
        /// geometry here.
        /// </summary>
        public void InitGrassMesh()
        {
            if (mType == EGrassGroupType.EAllLong || mType == EGrassGroupType.EAllShort || mType == EGrassGroupType.EAllNone)
            {
                mDirty = false;
                return;
            }
            CreateMesh();
        }

        /// <summary>
        /// Allocates zeroed arrays sized for the whole block, then fills them cell by cell from the
        /// grid. Example: a 2x3 block has 6 cells, so 72 triangles, 144 vertices and 216 indices.
        /// The Mesh itself stays empty until RefreshMesh.
        /// </summary>
        protected void CreateMesh()
        {
            mGrassMesh = new Mesh();
            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int TrianglesCount = indexCountEachCell * mXCount * mZCount;
            int VerticesCount = TrianglesCount * 2;
            mVertices = new Vector3[VerticesCount];
            mColors = new Color[VerticesCount];
            mTriangles = new int[3 * TrianglesCount];
            // Filled with zero vectors so the cell writers can assign by index instead of
            // appending.
            mUVList = new List<Vector4>(new Vector4[VerticesCount]);
            RefreshVerticesAndIndices();
        }

        /// <summary>
        /// Called when a block with no mesh gets its first cell change. It seeds the arrays from
        /// the manager's shared mesh matching the block's type at that moment, before the changed
        /// cell is rewritten.
        /// </summary>
        protected void CloneMeshFromManager()
        {
            // No shared mesh exists for the all-none case, so the geometry is generated from the
            // grid, which already holds the new cell type because OnCellChange sets it first.
            if (mType == EGrassGroupType.EAllNone)
            {
                CreateMesh();
                return;
            }
            mGrassMesh = new Mesh();
            Mesh mangerMesh = mManager.LongGrassMesh;
            if (mType == EGrassGroupType.EAllShort)
            {
                mangerMesh = mManager.ShortGrassMesh;
            }
            // A full-size block has the same cell layout as the shared mesh, so its arrays and UV
            // list are taken whole.
            if (mXCount == mManager.MaxCellCountPerEntity && mZCount == mManager.MaxCellCountPerEntity)
            {
                mVertices = mangerMesh.vertices;
                mColors = mangerMesh.colors;
                // The list is reused when it already exists, because GetUVs fills a
                // caller-supplied list.
                if (mUVList == null)
                {
                    mUVList = new List<Vector4>();
                }
                else
                {
                    mUVList.Clear();
                }
                mangerMesh.GetUVs(0, mUVList);
                mTriangles = mangerMesh.triangles;
                return;
            }
            // For a smaller block, the shared mesh is read as MaxCellCountPerEntity cells per row,
            // and the first mXCount cells of each of the first mZCount rows are copied.
            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int VerticesCountEachCell = indexCountEachCell * 2;
            int TrianglesCount = indexCountEachCell * mXCount * mZCount;
            int VerticesCount = TrianglesCount * 2;
            mVertices = new Vector3[VerticesCount];
            mColors = new Color[VerticesCount];
            mTriangles = new int[3 * TrianglesCount];
            mUVList = new List<Vector4>();
            List<Vector4> mangerMeshUV4List = new List<Vector4>();
            mangerMesh.GetUVs(0, mangerMeshUV4List);

            int managerBeginIndex = 0;
            int meshBeginIndex = 0;
            // Example with Max 8, mXCount 3 and row k=2: the source starts at cell 16 (vertex
            // 384), the destination at cell 6 (vertex 144), and 72 vertices are copied.
            for (int k = 0; k < mZCount; k++)
            {
                managerBeginIndex = k * mManager.MaxCellCountPerEntity;
                meshBeginIndex = k *  mXCount;
                Array.Copy(mangerMesh.vertices, managerBeginIndex * VerticesCountEachCell, mVertices, meshBeginIndex * VerticesCountEachCell, mXCount * VerticesCountEachCell);
                Array.Copy(mangerMesh.colors, managerBeginIndex * VerticesCountEachCell, mColors, meshBeginIndex * VerticesCountEachCell, mXCount * VerticesCountEachCell);
                Array.Copy(mangerMesh.triangles, managerBeginIndex * indexCountEachCell * 3, mTriangles, meshBeginIndex * indexCountEachCell * 3, mXCount * indexCountEachCell * 3);
                for (int j = 0; j < mXCount * VerticesCountEachCell; j++)
                {
                    mUVList.Add(mangerMeshUV4List[managerBeginIndex * VerticesCountEachCell + j]);
                }
            }
        }

        /// <summary>
        /// Requires mGrassMesh to exist, which holds only after CreateMesh or CloneMeshFromManager.
        /// Triangles are assigned last so Unity checks the indices against the vertex array just
        /// set.
        /// </summary>
        public void RefreshMesh()
        {
            mGrassMesh.vertices = mVertices;
            mGrassMesh.colors = mColors;
            mGrassMesh.SetUVs(0, mUVList);
            mGrassMesh.triangles = mTriangles;
            mDirty = false;
        }

        /// <summary>
        /// Walks the block in local coordinates and writes each cell according to its current grass
        /// type. Cells missing from the grid keep whatever their slots already hold.
        /// </summary>
        protected void RefreshVerticesAndIndices()
        {
            for (int t = 0; t < mZCount; t++)
            {
                for (int s = 0; s < mXCount; s++)
                {
                    COW.MatchGrid.Cell cell = mManager.OwnerMatchGrid.GetCellWithGridCoord((mXStart + s), (mZStart+t));
                    if (cell!= null)
                    {
                        UpdateCell(s, t, cell.curGrassType);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the grass type; any other value leaves the cell's data untouched.
        /// </summary>
        protected void UpdateCell(int x, int z, EGrassType grassType)
        {
            if(grassType == EGrassType.ELong)
            {
                UpdateCellToLong(x, z);
            }
            else if (grassType == EGrassType.EShort)
            {
                UpdateCellToShort(x, z);
            }
            else if (grassType == EGrassType.ENone)
            {
                UpdateCellToEmpty(x, z);
            }
        }

        /// <summary>
        /// Hides a cell by moving all six vertices of each cluster to the local origin, so its
        /// triangles have no area. Colors and UVs are left as they were.
        /// </summary>
        protected void UpdateCellToEmpty(int x, int z)
        {
            // Example for cell (1,0) in a block 4 wide, cluster k=2: cellIndex 1 gives triangle
            // 12, index slot 36 and vertex 24; the cluster then starts at vertex 40 and index slot
            // 60.
            int cellIndex = z * mXCount + x;
            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int triangleBeginIndex = indexCountEachCell* cellIndex;

            int vertexIndex = triangleBeginIndex * 3;
            int verticesBeginIndex = triangleBeginIndex * 2;
            int thisVerticesBeginIndex = 0;
            int thisTriangleIndex = 0;
            for (int k = 0; k < ClusterCountEachCell; k++)
            {
                thisVerticesBeginIndex = verticesBeginIndex + k * TriangleCountEachCluster * 2;
                
                mVertices[thisVerticesBeginIndex + 0] = Vector3.zero;
                mVertices[thisVerticesBeginIndex + 1] = Vector3.zero;
                mVertices[thisVerticesBeginIndex + 2] = Vector3.zero;
                mVertices[thisVerticesBeginIndex + 3] = Vector3.zero;
                mVertices[thisVerticesBeginIndex + 4] = Vector3.zero;
                mVertices[thisVerticesBeginIndex + 5] = Vector3.zero;

                thisTriangleIndex = vertexIndex + k * TriangleCountEachCluster * 3;

                // Indices are written only if the first one is not yet the base vertex. Both the
                // long and short layouts start with the base vertex, so cells coming from either
                // keep their indices, which is harmless because all six vertices now coincide.
                if (mTriangles[thisTriangleIndex] != thisVerticesBeginIndex) // Only change once
                {
                    mTriangles[thisTriangleIndex + 0] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 1] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 2] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 3] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 4] = thisVerticesBeginIndex + 5;
                    mTriangles[thisTriangleIndex + 5] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 6] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 7] = thisVerticesBeginIndex + 3;
                    mTriangles[thisTriangleIndex + 8] = thisVerticesBeginIndex + 2;
                    mTriangles[thisTriangleIndex + 9] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 10] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 11] = thisVerticesBeginIndex + 3;
                }
            }
        }

        /// <summary>
        /// Rebuilds a cell as three long blades. Each blade is a two-band vertical strip with
        /// random position, lean, yaw, tint, flower flag and atlas tile.
        /// </summary>
        protected void UpdateCellToLong(int x, int z)
        {
            Vector3 cellSize = Vector3.one * mManager.OwnerMatchGrid.CellSize;
            Vector3 halfCellSize = cellSize * 0.5f;
            int cellIndex = z * mXCount + x;
            // Cell center in block-local space, for example (1.5, 0, 0.5) for cell (1,0) with
            // CellSize 1.
            Vector3 Cellcenter = new Vector3(x * cellSize.x + halfCellSize.x, 0.0f, z * cellSize.z + halfCellSize.z);

            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int triangleBeginIndex = indexCountEachCell* cellIndex;

            int vertexIndex = triangleBeginIndex * 3;
            int verticesBeginIndex = triangleBeginIndex * 2;

            // Start of the cell's footprint in local space; the cluster offsets below are added to
            // it without being scaled by CellSize.
            Vector3 clusterBegin = Cellcenter - halfCellSize;
            clusterBegin.y = 0.0f;
            Vector3 center = Vector3.zero;
            Vector3 clusterOffset = Vector3.zero;
            int thisVerticesBeginIndex = 0;
            int thisTriangleIndex = 0;
            float yawDegree = 0.0f;
            float pitchDegree = 0.0f;
            // The middle vertex row sits at 40% of the blade height.
            float middleY = mManager.HighGrassHeight * 0.4f;
            for (int k = 0; k < ClusterCountEachCell; k++)
            {
                // The x position is jittered around 0.5 by up to GrassOffset. The z position is
                // drawn from the k-th third, so the three clusters are spread along z; for
                // example, k=1 gives a range of [1/3, 2/3].
                clusterOffset.x = 0.5f + UnityEngine.Random.Range(-mManager.GrassOffset, mManager.GrassOffset);
                clusterOffset.z = UnityEngine.Random.Range(k / (float)ClusterCountEachCell, (k + 1) / (float)ClusterCountEachCell);
                center = clusterBegin + clusterOffset;

                thisVerticesBeginIndex = verticesBeginIndex + k * TriangleCountEachCluster * 2;
                thisTriangleIndex = vertexIndex + k * TriangleCountEachCluster * 3;

                // Pitch leans the blade about x and yaw turns it about y.
                yawDegree = UnityEngine.Random.Range(-mManager.HighMaxYawDegree, mManager.HighMaxYawDegree);
                pitchDegree = UnityEngine.Random.Range(mManager.MinPitchDegree, mManager.MaxPitchDegree);
                Quaternion rotation = Quaternion.Euler(pitchDegree, yawDegree, 0);

                // Left column from top to bottom is slots 0, 1, 2, and right column from bottom to
                // top is 3, 4, 5. The blade is one cell wide, and it is rotated and then moved to
                // the cluster center.
                mVertices[thisVerticesBeginIndex + 0] = new Vector3(-halfCellSize.x, mManager.HighGrassHeight, 0.0f);
                mVertices[thisVerticesBeginIndex + 1] = new Vector3(-halfCellSize.x, middleY, 0);
                mVertices[thisVerticesBeginIndex + 2] = new Vector3(-halfCellSize.x, 0, 0);
                mVertices[thisVerticesBeginIndex + 3] = new Vector3(halfCellSize.x, 0, 0);
                mVertices[thisVerticesBeginIndex + 4] = new Vector3(halfCellSize.x, middleY, 0);
                mVertices[thisVerticesBeginIndex + 5] = new Vector3(halfCellSize.x, mManager.HighGrassHeight, 0);
                for (int t = thisVerticesBeginIndex; t < thisVerticesBeginIndex + 6; t++)
                {
                    mVertices[t] = rotation * mVertices[t] + center;
                }

                // Red holds MaxOffsetScale at the top, 60% of it in the middle and 0 at the base;
                // green is a random tint doubled at the top; blue is 1 when a draw falls below
                // FlowerRate. Mirrored slots share colors.
                float randomColor = UnityEngine.Random.Range(0, 1.0f);
                int highLightFlower = UnityEngine.Random.Range(0, 1.0f) < mManager.FlowerRate ? 1 : 0;
                mColors[thisVerticesBeginIndex + 0] = new Color(mManager.MaxOffsetScale, randomColor * 2.0f, highLightFlower, 1.0f);
                mColors[thisVerticesBeginIndex + 5] = mColors[thisVerticesBeginIndex + 0];
                mColors[thisVerticesBeginIndex + 1] = new Color(mManager.MaxOffsetScale * 0.6f, randomColor, highLightFlower, 1.0f);
                mColors[thisVerticesBeginIndex + 4] = mColors[thisVerticesBeginIndex + 1];
                mColors[thisVerticesBeginIndex + 2] = new Color(0, randomColor, highLightFlower, 1.0f);
                mColors[thisVerticesBeginIndex + 3] = mColors[thisVerticesBeginIndex + 2];
                // The integer Range excludes its upper bound, so the tile column is 0, 0.25 or
                // 0.5, in the 0.75 row of a grid of quarter-size tiles.
                int RandomIndex = UnityEngine.Random.Range(0, 3);
                Vector2 MixTemplateIndex = Vector2.zero;
                MixTemplateIndex.x = 0.25f * RandomIndex;
                MixTemplateIndex.y = 0.75f;
                for (int i = 0; i < 6; ++i)
                {
                    mUVList[thisVerticesBeginIndex + i] = GrassManager.UVTemplateLong[i] * 0.25f + MixTemplateIndex;
                }

                // This layout has base+1 at slot 6, while the short layout has base+0 there and
                // fresh arrays have 0, so indices are rewritten only when coming from another
                // layout. The triangles are (0,4,1) and (0,5,4) for the upper band and (1,3,2) and
                // (1,4,3) for the lower band.
                if (mTriangles[thisTriangleIndex + 6] != (thisVerticesBeginIndex + 1)) // Only change once
                {
                    mTriangles[thisTriangleIndex + 0] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 1] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 2] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 3] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 4] = thisVerticesBeginIndex + 5;
                    mTriangles[thisTriangleIndex + 5] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 6] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 7] = thisVerticesBeginIndex + 3;
                    mTriangles[thisTriangleIndex + 8] = thisVerticesBeginIndex + 2;
                    mTriangles[thisTriangleIndex + 9] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 10] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 11] = thisVerticesBeginIndex + 3;
                }
            }
        }

        /// <summary>
        /// Rebuilds a cell as three short tufts. Each tuft is a sheet rising from a base edge to a
        /// top edge that is pushed forward in z, turned only by yaw.
        /// </summary>
        protected void UpdateCellToShort(int x, int z)
        {
            Vector3 cellSize = Vector3.one * mManager.OwnerMatchGrid.CellSize;
            Vector3 halfCellSize = cellSize * 0.5f;
            int cellIndex = z * mXCount + x;
            Vector3 Cellcenter = new Vector3(x * cellSize.x + halfCellSize.x, 0.0f, z * cellSize.z + halfCellSize.z);

            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int triangleBeginIndex = indexCountEachCell * cellIndex;

            int vertexIndex = triangleBeginIndex * 3;
            int verticesBeginIndex = triangleBeginIndex * 2;

            Vector3 clusterBegin = Cellcenter - halfCellSize;
            clusterBegin.y = 0.0f;
            Vector3 center = Vector3.zero;
            Vector3 clusterOffset = Vector3.zero;
            int thisVerticesBeginIndex = 0;
            int thisTriangleIndex = 0;
            float yawDegree = 0.0f;
            float pitchDegree = 0.0f;
            float middleY = mManager.HighGrassHeight * 0.5f;
            for (int k = 0; k < ClusterCountEachCell; k++)
            {
                // Short clusters stay nearer the middle of the cell in x, between 0.25 and 0.75,
                // with no GrassOffset jitter.
                clusterOffset.x = UnityEngine.Random.Range(0.25f, 0.75f);
                clusterOffset.z = UnityEngine.Random.Range(k / (float)ClusterCountEachCell, (k + 1) / (float)ClusterCountEachCell);
                center = clusterBegin + clusterOffset;

                thisVerticesBeginIndex = verticesBeginIndex + k * TriangleCountEachCluster * 2;
                thisTriangleIndex = vertexIndex + k * TriangleCountEachCluster * 3;

                // pitchDegree is never changed in this method, so the rotation is yaw only.
                yawDegree = UnityEngine.Random.Range(-mManager.ShortMaxYawDegree, mManager.ShortMaxYawDegree);
                Quaternion rotation = Quaternion.Euler(pitchDegree, yawDegree, 0);

                // Slots 0 and 3 are the base corners, 1 and 4 both sit at the local origin, and 2
                // and 5 are the top corners at ShortGrassHeight and a sixth of a cell forward in
                // z.
                mVertices[thisVerticesBeginIndex + 0] = new Vector3(-halfCellSize.x, 0.0f, 0);
                mVertices[thisVerticesBeginIndex + 1] = new Vector3(0, 0, 0);
                mVertices[thisVerticesBeginIndex + 2] = new Vector3(-halfCellSize.x, mManager.ShortGrassHeight, cellSize.x / 6.0f);
                mVertices[thisVerticesBeginIndex + 3] = new Vector3(halfCellSize.x, 0.0f, 0);
                mVertices[thisVerticesBeginIndex + 4] = new Vector3(0, 0, 0);
                mVertices[thisVerticesBeginIndex + 5] = new Vector3(halfCellSize.x, mManager.ShortGrassHeight, cellSize.x / 6.0f);
                for (int t = thisVerticesBeginIndex; t < thisVerticesBeginIndex + 6; t++)
                {
                    mVertices[t] = rotation * mVertices[t] + center;
                }

                // The base corners get zero red and green and the top corners get MaxOffsetScale
                // and a random tint; blue is the flower flag, as for long grass.
                int highLightFlower = UnityEngine.Random.Range(0, 1.0f) < mManager.FlowerRate ? 1 : 0;
                mColors[thisVerticesBeginIndex + 0] = new Color(0, 0, highLightFlower, 1.0f);
                mColors[thisVerticesBeginIndex + 3] = mColors[thisVerticesBeginIndex + 0];
                float randomColor = UnityEngine.Random.Range(0, 1.0f);

                mColors[thisVerticesBeginIndex + 2] = new Color(mManager.MaxOffsetScale, randomColor, highLightFlower, 1.0f);
                mColors[thisVerticesBeginIndex + 5] = mColors[thisVerticesBeginIndex + 2];
                int RandomIndex = UnityEngine.Random.Range(0, 3);
                Vector2 MixTemplateIndex = Vector2.zero;
                MixTemplateIndex.x = 0.25f * RandomIndex;
                // Uses the 0.25 row of the atlas, with the same three possible columns as long
                // grass.
                MixTemplateIndex.y = 0.25f;
                for (int i = 0; i < 6; ++i)
                {
                    mUVList[thisVerticesBeginIndex + i] = GrassManager.UVTemplateShort[i] * 0.25f + MixTemplateIndex;
                }

                // This layout has base+1 at slot 1, while the long layout has base+4 there. The
                // triangles are (0,1,3), (1,4,3), (0,2,3) and (2,5,3); with 1 and 4 at the origin,
                // the first two lie along the base line and the last two form the raised sheet.
                if (mTriangles[thisTriangleIndex + 1] != thisVerticesBeginIndex + 1) // Only change once
                {
                    mTriangles[thisTriangleIndex + 0] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 1] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 2] = thisVerticesBeginIndex + 3;
                    mTriangles[thisTriangleIndex + 3] = thisVerticesBeginIndex + 1;
                    mTriangles[thisTriangleIndex + 4] = thisVerticesBeginIndex + 4;
                    mTriangles[thisTriangleIndex + 5] = thisVerticesBeginIndex + 3;
                    mTriangles[thisTriangleIndex + 6] = thisVerticesBeginIndex + 0;
                    mTriangles[thisTriangleIndex + 7] = thisVerticesBeginIndex + 2;
                    mTriangles[thisTriangleIndex + 8] = thisVerticesBeginIndex + 3;
                    mTriangles[thisTriangleIndex + 9] = thisVerticesBeginIndex + 2;
                    mTriangles[thisTriangleIndex + 10] = thisVerticesBeginIndex + 5;
                    mTriangles[thisTriangleIndex + 11] = thisVerticesBeginIndex + 3;
                }
            }
        }


        /// <summary>
        /// The cell must belong to this block, because its grid coordinates are turned into local
        /// ones by subtracting the block start.
        /// </summary>
        public void OnCellChange(COW.MatchGrid.Cell cell, EGrassType newGrassType)
        {
            // Moves one count from the old type to the new type. Any value other than long or
            // short is counted as none here, while Init counts only ENone.
            if(cell.curGrassType == EGrassType.ELong)
            {
                --mLongCount;
            }
            else if (cell.curGrassType == EGrassType.EShort)
            {
                --mShortCount;
            }
            else
            {
                --mNoneCount;
            }

            if(newGrassType == EGrassType.ELong)
            {
                ++mLongCount;
            }
            else if (newGrassType == EGrassType.EShort)
            {
                ++mShortCount;
            }
            else
            {
                ++mNoneCount;
            }

            // Set before CloneMeshFromManager, so a block rebuilt from the grid already reads the
            // new type.
            cell.curGrassType = newGrassType;

            // The mesh is null only for blocks that were uniform at Init. mType still holds the
            // old type at this point, so the clone picks the shared mesh matching the data being
            // copied.
            if (mGrassMesh == null)
            {
                CloneMeshFromManager();
            }
            // Rewrites the changed cell with fresh random geometry, on top of the copied or
            // rebuilt data.
            UpdateCell(cell.x - mXStart, cell.z - mZStart, newGrassType);

            // The group type may become uniform again here, but the mesh and arrays are kept and
            // stay in use.
            RefreshGroupType();

            SetDirty();
        }

        /// <summary>
        /// The all-long and all-short types require the count to equal a full Max x Max block, but
        /// all-none compares against this block's own size. Example: with Max 8, a 3x8 block that
        /// is entirely long has 24 long cells, not 64, so it is EMix.
        /// </summary>
        private void RefreshGroupType()
        {
            var maxCellCountEachEntity = mManager.MaxCellCountPerEntity * mManager.MaxCellCountPerEntity;
            var thisEntityCellCount = mXCount * mZCount;
            if (mLongCount == maxCellCountEachEntity)
            {
                mType = EGrassGroupType.EAllLong;
            }
            else if (mShortCount == maxCellCountEachEntity)
            {
                mType = EGrassGroupType.EAllShort;
            }
            else if(mNoneCount == thisEntityCellCount)
            {
                mType = EGrassGroupType.EAllNone;
            }
            else
            {
                mType = EGrassGroupType.EMix;
            }
        }

        /// <summary>
        /// Each call moves the cell's bend values one step toward a target derived from the offset.
        /// The arrays must exist, which holds only for blocks that have a mesh.
        /// </summary>
        public void OnPlayerInCell(COW.MatchGrid.Cell cell, Vector3 offset, float deltaTime)
        {
            UpdateCellToAffectedTarget(cell.x - mXStart, cell.z - mZStart, offset, deltaTime);
        }

        /// <summary>
        /// Returns true once every bend value of the cell is back at zero.
        /// </summary>
        public bool OnPlayerOutOfCell(COW.MatchGrid.Cell cell, float deltaTime)
        {
            return UpdateCellAffectedRevert(cell.x - mXStart, cell.z - mZStart, deltaTime);
        }


        /// <summary>
        /// Moves the z and w UV values of every vertex in the cell toward a per-cluster target, by
        /// at most GrassPlayerAffectedSpeed * deltaTime per call.
        /// </summary>
        protected bool UpdateCellToAffectedTarget(int x, int z, Vector3 offset, float deltaTime)
        { 
            int cellIndex = z * mXCount + x;
            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int triangleBeginIndex = indexCountEachCell * cellIndex;

            int vertexIndex = triangleBeginIndex * 3;
            int verticesBeginIndex = triangleBeginIndex * 2;

            Vector3 cellSize = Vector3.one * mManager.OwnerMatchGrid.CellSize;
            Vector3 halfCellSize = cellSize * 0.5f;
            Vector3 Cellcenter = new Vector3(x * cellSize.x + halfCellSize.x, 0.0f, z * cellSize.z + halfCellSize.z);

            int thisVerticesBeginIndex = 0;
            int thisTriangleIndex = 0;

            // Means that every target was reached. It starts true and is cleared by any channel
            // that is still short of its target after this step.
            bool dirty = true;
            float speedNormalized = mManager.GrassPlayerAffectedSpeed * deltaTime;
            for (int k = 0; k < ClusterCountEachCell; k++)
            {
                thisVerticesBeginIndex = verticesBeginIndex + k * TriangleCountEachCluster * 2;
                thisTriangleIndex = vertexIndex + k * TriangleCountEachCluster * 3;

                // Midpoint of slots 2 and 3, taken relative to the cell center, so offset is
                // compared in that same frame.
                var clusterCenter = (mVertices[thisVerticesBeginIndex + 2] + mVertices[thisVerticesBeginIndex + 3]) * 0.5f - Cellcenter;
                var inverseOffset = clusterCenter - offset;
                // Each axis is mapped to 1/(d+1) or 1/(d-1), which keeps the sign and a magnitude
                // of at most 1 that grows as the cluster gets closer. Example: d=0 gives 1, d=1
                // gives 0.5 and d=-3 gives -0.25.
                inverseOffset.x = inverseOffset.x >= 0 ? (1 / (inverseOffset.x + 1)) : (1 / (inverseOffset.x - 1));
                inverseOffset.z = inverseOffset.z >= 0 ? (1 / (inverseOffset.z + 1)) : (1 / (inverseOffset.z - 1));
                for (int i = 0; i < 6; ++i)
                {
                    var uvFlagOffset = mUVList[thisVerticesBeginIndex + i];
                    var valueX = uvFlagOffset.z;
                    var valueY = uvFlagOffset.w;

                    // Update x
                    if (valueX < inverseOffset.x)
                    {
                        // Example: value 0.2, target 0.5 and step 0.1 give 0.3, not yet reached; a
                        // step of 0.4 gives 0.6, which is clamped to 0.5.
                        valueX += speedNormalized;
                        if (valueX < inverseOffset.x)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueX = inverseOffset.x;
                        }
                    }
                    else
                    {
                        // A value already equal to the target falls here and is clamped back to
                        // it, so it counts as reached.
                        valueX -= speedNormalized;
                        if (valueX > inverseOffset.x)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueX = inverseOffset.x;
                        }
                    }

                    // Update y
                    if (valueY < inverseOffset.z)
                    {
                        valueY += speedNormalized;
                        if (valueY < inverseOffset.z)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueY = inverseOffset.z;
                        }
                    }
                    else
                    {
                        valueY -= speedNormalized;
                        if (valueY > inverseOffset.z)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueY = inverseOffset.z;
                        }
                    }

                    // The atlas coordinates in x and y are kept; only the bend pair is replaced.
                    mUVList[thisVerticesBeginIndex + i] = new Vector4(uvFlagOffset.x, uvFlagOffset.y, valueX, valueY);
                }
            }
            // Marks the block dirty on every call, even when nothing moved.
            SetDirty();
            return dirty;
        }

        /// <summary>
        /// Same stepping as UpdateCellToAffectedTarget, but with a target of zero for every
        /// cluster, so repeated calls relax the cell back to rest.
        /// </summary>
        protected bool UpdateCellAffectedRevert(int x, int z, float deltaTime)
        {
            int cellIndex = z * mXCount + x;
            int indexCountEachCell = ClusterCountEachCell * TriangleCountEachCluster;
            int triangleBeginIndex = indexCountEachCell * cellIndex;

            int vertexIndex = triangleBeginIndex * 3;
            int verticesBeginIndex = triangleBeginIndex * 2;

            Vector3 cellSize = Vector3.one * mManager.OwnerMatchGrid.CellSize;
            Vector3 halfCellSize = cellSize * 0.5f;
            Vector3 Cellcenter = new Vector3(x * cellSize.x + halfCellSize.x, 0.0f, z * cellSize.z + halfCellSize.z);

            int thisVerticesBeginIndex = 0;
            int thisTriangleIndex = 0;

            bool dirty = true;
            float speedNormalized = mManager.GrassPlayerAffectedSpeed * deltaTime;
            for (int k = 0; k < ClusterCountEachCell; k++)
            {
                thisVerticesBeginIndex = verticesBeginIndex + k * TriangleCountEachCluster * 2;
                thisTriangleIndex = vertexIndex + k * TriangleCountEachCluster * 3;

                var inverseOffset = Vector3.zero;
                
                for (int i = 0; i < 6; ++i)
                {
                    var uvFlagOffset = mUVList[thisVerticesBeginIndex + i];
                    var valueX = uvFlagOffset.z;
                    var valueY = uvFlagOffset.w;
                    
                    // Update x
                    if (valueX < inverseOffset.x)
                    {
                        valueX += speedNormalized;
                        if (valueX < inverseOffset.x)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueX = inverseOffset.x;
                        }
                    }
                    else
                    {
                        valueX -= speedNormalized;
                        if (valueX > inverseOffset.x)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueX = inverseOffset.x;
                        }
                    }

                    // Update y
                    if (valueY < inverseOffset.z)
                    {
                        valueY += speedNormalized;
                        if (valueY < inverseOffset.z)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueY = inverseOffset.z;
                        }
                    }
                    else
                    {
                        valueY -= speedNormalized;
                        if (valueY > inverseOffset.z)
                        {
                            dirty = false;
                        }
                        else
                        {
                            valueY = inverseOffset.z;
                        }
                    }                    

                    mUVList[thisVerticesBeginIndex + i] = new Vector4(uvFlagOffset.x, uvFlagOffset.y, valueX, valueY);
                }
            }
            SetDirty();
            return dirty;
        }

    }
}
