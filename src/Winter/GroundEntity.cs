/*
 * Renders one rectangular block of grid cells as a single mesh copied from the manager's template
 * mesh, in which each cell slot owns four consecutive vertices and UVs. Init records the block,
 * links every covered cell back to this entity and builds the mesh. Ground edits go through
 * OnCellChange: the cell's letter and its four neighbours' letters form a five-letter atlas name
 * written to UV xy, and neighbours are rebuilt the same way, possibly inside other entities. Road
 * edits go through OnCellRoadChange, which picks a road shape and rotation from neighbours holding
 * the same cached road name and writes UV zw. Edits only set the dirty flag, and Update uploads
 * the arrays once per frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TsiU;
using SolneZa;
using COW;

namespace Winter
{
    public class GroundEntity : MonoBehaviour
    {
        /// <summary>
        /// Grid coordinates of the block's first cell; grid cell (x, z) lives in local slot (x -
        /// mXStart, z - mZStart).
        /// </summary>
        protected int mXStart = 0;
        protected int mZStart = 0;
        /// <summary>
        /// Used size of the block. Slots of the manager's MaxCellCountPerEntity square beyond these
        /// counts are collapsed to zero-size quads.
        /// </summary>
        protected int mXCount = 0;
        protected int mZCount = 0;
        protected Mesh mMesh = null;
        protected Vector3[] mVertices = null;
        /// <summary>
        /// One Vector4 per vertex: xy hold the ground atlas UV and zw the road atlas UV. Each
        /// writer re-reads and keeps the other pair.
        /// </summary>
        protected List<Vector4> mUVList = new List<Vector4>();
        protected int[] mTriangles = null;
        protected Transform mCachedTransform = null;
        protected GrassManager mManager = null;
        /// <summary>
        /// Set by every edit and cleared by RefreshMesh, so many edits in one frame cost a single
        /// upload.
        /// </summary>
        protected bool mDirty = true;
        /// <summary>
        /// Counts cells switched to a type that is not drawn; IsEmpty compares it with xCount *
        /// zCount.
        /// </summary>
        protected int mEmptyCount = 0;

        public Mesh SelfMesh { get { return mMesh; } }

        public void SetDirty()
        {
            mDirty = true;
        }

        public bool IsDirty()
        {
            return mDirty;
        }

        public bool IsEmpty()
        {
            return mEmptyCount >= mXCount * mZCount;
        }

        public void Init(GrassManager manager, int xStart, int zStart, int xCount, int zCount)
        {
            mManager = manager;

            mXStart = xStart;
            mZStart = zStart;

            mXCount = xCount;
            mZCount = zCount;

            mCachedTransform = transform;

            // The entity origin is the bottom-left corner of its first cell, so UpdateCellVertices
            // writes positions as local offsets x * cellSize, z * cellSize.
            mCachedTransform.position = mManager.OwnerMatchGrid.GetCellBottomLeft(mXStart, mZStart);

            for (int z = mZStart; z < mZStart + mZCount; z++)
            {
                for (int x = mXStart; x < mXStart + mXCount; x++)
                {
                    MatchGrid.Cell cell = mManager.OwnerMatchGrid.GetCellWithGridCoord(x, z);
                    
                    if (cell != null)
                    {
                        // This back-link is how UpdateNeighbour and UpdateNeighbourRoad find the
                        // entity that owns a neighbouring cell. Cells outside the grid come back
                        // null and are skipped.
                        cell.groundGroup = this;
                    }
                }
            }
            
            CreateMesh();
        }

        protected void CreateMesh()
        {//从0~(mMaxCellCountPerEntity x mMaxCellCountPerEntity)
            mMesh = new Mesh();

            Mesh oriMesh = mManager.GroundMesh;

            mVertices = oriMesh.vertices;
            oriMesh.GetUVs(0, mUVList);
            mTriangles = oriMesh.triangles;

            // First upload, then bounds are computed from the template vertices. The per-slot pass
            // below edits vertices after that and uploads them again.
            RefreshMesh();

            mMesh.RecalculateBounds();

            //update vertices
            RefreshVerticesAndIndices();
            RefreshMesh();

            MeshFilter meshFilter = GetComponent<MeshFilter>();
            // A MeshFilter on the same GameObject is required here.
            meshFilter.mesh = mMesh;
        }

        public void RefreshMesh()
        {
            //set gpu
            mMesh.vertices = mVertices;
            mMesh.SetUVs(0, mUVList);
            // Triangles go after vertices so that every index refers to a vertex already on the
            // mesh.
            mMesh.triangles = mTriangles;

            mDirty = false;
        }

        protected void RefreshVerticesAndIndices()
        {
            for (int z = 0; z < mManager.MaxCellCountPerEntity; z++)
            {
                for (int x = 0; x < mManager.MaxCellCountPerEntity; x++)
                {
                    // Slots past the used block are written as not drawn, which collapses their
                    // quad; they do not change mEmptyCount.
                    if(z >= mZCount|| x >= mXCount)
                    {//refresh empty
                        UpdateCellVertices(x, z, EGroundType.EEmpty);
                    }
                    else
                    {
                        int xGrid = mXStart + x;
                        int zGrid = mZStart + z;
                        MatchGrid.Cell cell = mManager.OwnerMatchGrid.GetCellWithGridCoord(xGrid, zGrid);
                        // ignoreCurrent makes a not-drawn type count toward mEmptyCount even
                        // though the stored type already equals it. For drawn types, old and new
                        // type match, so the template vertices stay as copied. Cells inside the
                        // used block must exist, because cell.groundType is read without a null
                        // check.
                        UpdateCell(cell, cell.groundType, true);
                    }
                }
            }
        }

        /// <summary>
        /// Switching to a type that is not drawn collapses the quad, counts the cell as empty and
        /// returns without touching UVs. Switching from not drawn to drawn rebuilds the quad and
        /// uncounts the cell. Otherwise, and after such a rebuild, the type is stored and a name is
        /// built: own letter, then top, right, down and left letters. Example: own 'g' where only
        /// the right neighbour has a larger groundType mapping to 'h' gives "gghgg".
        /// </summary>
        public void UpdateCell(MatchGrid.Cell cell, EGroundType newType, bool ignoreCurrent = false)
        {
            int xEntity = cell.x - mXStart;
            int zEntity = cell.z - mZStart;

            if(!GrassManager.NeedDrawVertices(newType))
            {
                if(GrassManager.NeedDrawVertices(cell.groundType) || ignoreCurrent)
                {
                    UpdateCellVertices(xEntity, zEntity, newType);
                    cell.groundType = newType;

                    mEmptyCount++;

                    return;
                }
            }
            else
            {
                if(GrassManager.NeedDrawVertices(newType) && !GrassManager.NeedDrawVertices(cell.groundType))
                {
                    UpdateCellVertices(xEntity, zEntity, newType);
                    mEmptyCount--;
                }
            }

            cell.groundType = newType;

            string spriteName = string.Empty;
            // Types above the manager's count get five equal letters and ignore neighbours, e.g. a
            // type whose letter is 'p' becomes "ppppp".
            if((int)cell.groundType > mManager.GetGroundTypeCount()) //如果是额外的要求，直接指定更新成纯色
            {
                for(int i = 0; i < 5; i++)
                {
                    spriteName += FromTypeToChar(cell.groundType, mManager.OwnerMatchGrid.MapType);
                }
            }
            else
            {
                spriteName += FromTypeToChar(cell.groundType, mManager.OwnerMatchGrid.MapType);

                UpdateSpriteNameForNeighbour(cell, 0, 1, ref spriteName);//Top
                UpdateSpriteNameForNeighbour(cell, 1, 0, ref spriteName);//Right
                UpdateSpriteNameForNeighbour(cell, 0, -1, ref spriteName);//Down
                UpdateSpriteNameForNeighbour(cell, -1, 0, ref spriteName);//Left
            }

            UpdateCellUV(xEntity, zEntity, spriteName);
        }

        protected void UpdateCellVertices(int x, int z, EGroundType groundType)
        {
            //0为左上，然后顺时针
            int index = z * mManager.MaxCellCountPerEntity + x;
            // Each slot owns four consecutive vertices starting at slot * 2 * 2. Example: with Max
            // = 8, x = 3, z = 2 the slot is 19 and its vertices are 76 to 79.
            int firstVertexIndex = index * 2;
            int firstIndexIndex = firstVertexIndex * 2;
            if (GrassManager.NeedDrawVertices(groundType))
            {
                Vector3 cellSize = mManager.OwnerMatchGrid.CellSize * Vector3.one;
                Vector3 bottomLeft = new Vector3(x * cellSize.x, 0.0f, z * cellSize.z);

                // This corner order is the one UpdateCellUV and UpdateCellRoad assume when they
                // write UVs at the same four indices.
                mVertices[firstIndexIndex] = bottomLeft + new Vector3(0.0f, 0.0f, cellSize.z);
                mVertices[firstIndexIndex+1] = bottomLeft;
                mVertices[firstIndexIndex+2] = bottomLeft + new Vector3(cellSize.x, 0.0f, 0.0f);
                mVertices[firstIndexIndex+3] = bottomLeft + new Vector3(cellSize.x, 0.0f, cellSize.z);
            }
            else
            {//刷成0
                // Putting all four corners on one point gives a zero-area quad, which hides the
                // cell without changing the triangle list.
                mVertices[firstIndexIndex] = Vector3.zero;
                mVertices[firstIndexIndex + 1] = Vector3.zero;
                mVertices[firstIndexIndex + 2] = Vector3.zero;
                mVertices[firstIndexIndex + 3] = Vector3.zero;
            }
        }

        protected void UpdateSpriteNameForNeighbour(MatchGrid.Cell cell, int xOffset, int zOffset, ref string spriteName)
        {
            MatchGrid.Cell neighbour =  mManager.OwnerMatchGrid.GetCellWithGridCoord(cell.x + xOffset, cell.z + zOffset);
            // A neighbour wins only with a larger enum value, so higher types draw their edge over
            // lower ones. A neighbour off the grid uses the cell's own letter.
            if (neighbour != null && neighbour.groundType > cell.groundType)
            {//邻居优先级高，用邻居的
                spriteName += FromTypeToCharForNeighbour(neighbour.groundType, mManager.OwnerMatchGrid.MapType);
            }
            else
            {//邻居优先级低，用自己的
                spriteName += FromTypeToChar(cell.groundType, mManager.OwnerMatchGrid.MapType);
            }
        }

        protected void UpdateCellUV(int x, int z, string spriteName)
        {
            COW.EMapType location = mManager.OwnerMatchGrid.MapType;

            // A mixed name missing from the atlas falls back to five copies of its first letter,
            // e.g. "gghgg" becomes "ggggg", which GetSpriteInfo may then randomize.
            if (!GroundAtlasManager.Instance().ContainSprite(spriteName, location))
            {//没有完整的名字，就用第一个字符 c*5
                char firstChar = spriteName[0];
                spriteName = string.Empty + firstChar + firstChar + firstChar + firstChar + firstChar;
            }

            GroundAtlasInfo atlasInfo = GroundAtlasManager.Instance().GetSpriteInfo(spriteName, location);

            //uv
            int cellIndex = z * mManager.MaxCellCountPerEntity + x;
            int firstVertexIndex = cellIndex * 2;
            int firstIndexIndex = firstVertexIndex * 2;
            // v is 1 minus the atlas y, flipping atlas rows into bottom-up UV space. z and w are
            // re-read so the road UVs survive.
            mUVList[firstIndexIndex] = new Vector4(atlasInfo.atlasStart.x, 1.0f - atlasInfo.atlasStart.y, mUVList[firstIndexIndex].z, mUVList[firstIndexIndex].w);
            mUVList[firstIndexIndex + 1] = new Vector4(atlasInfo.atlasStart.x, 1.0f - atlasInfo.atlasEnd.y, mUVList[firstIndexIndex+1].z, mUVList[firstIndexIndex + 1].w);
            mUVList[firstIndexIndex + 2] = new Vector4(atlasInfo.atlasEnd.x, 1.0f - atlasInfo.atlasEnd.y, mUVList[firstIndexIndex + 2].z, mUVList[firstIndexIndex + 2].w);
            mUVList[firstIndexIndex + 3] = new Vector4(atlasInfo.atlasEnd.x, 1.0f - atlasInfo.atlasStart.y, mUVList[firstIndexIndex + 3].z, mUVList[firstIndexIndex + 3].w);
        }

        /// <summary>
        /// The cell is updated before its neighbours so that their names see its new groundType.
        /// Neighbours are re-evaluated with their own current type only.
        /// </summary>
        public void OnCellChange(MatchGrid.Cell cell, EGroundType newType)
        {
            //自己的
            UpdateCell(cell, newType);

            //neighbour
            UpdateNeighbour(cell, -1, 0); 
            UpdateNeighbour(cell, 1, 0);
            UpdateNeighbour(cell, 0, -1);
            UpdateNeighbour(cell, 0, 1);

            //刷新自己,Mesh MeshFilter MeshRenderer
            SetDirty();
        }

        protected void UpdateNeighbour(MatchGrid.Cell cell, int xOffset, int zOffset)
        {
            MatchGrid.Cell neighbour = mManager.OwnerMatchGrid.GetCellWithGridCoord(cell.x + xOffset, cell.z + zOffset);
            if(neighbour == null)
            {
                return;
            }

            //反向更新，如果修改了邻居的图，可能得刷邻居所在的实体的Mesh
            GroundEntity neighbourEntity = neighbour.groundGroup;
            // Passing the neighbour's own type means neither vertex branch in UpdateCell fires, so
            // only its name and UVs are rebuilt. groundGroup must have been set by some entity's
            // Init.
            neighbourEntity.UpdateCell(neighbour, neighbour.groundType);
            if (neighbourEntity != this)
            {//修改了别的实体，也刷新别的实体的Mesh
                // OnCellChange marks only this entity, so a neighbour living in another entity has
                // to be marked here.
                neighbourEntity.SetDirty();
            }
        }

        protected void UpdateNeighbourRoad(MatchGrid.Cell cell, int xOffset, int zOffset, string spriteName)
        {
            string neighbourSpriteName = GetNeighbourRoadName(cell, xOffset, zOffset);
            // A neighbour off the grid yields an empty name, which never equals the non-empty
            // spriteName, so the neighbour read below is not null.
            if(neighbourSpriteName != spriteName)
            {//不一样的地方不刷新，之刷新同类地方
                return;
            }

            MatchGrid.Cell neighbour = mManager.OwnerMatchGrid.GetCellWithGridCoord(cell.x + xOffset, cell.z + zOffset);
            //反向更新，如果修改了邻居的图，可能得刷邻居所在的实体的Mesh
            GroundEntity neighbourEntity = neighbour.groundGroup;
            neighbourEntity.UpdateCellRoad(neighbour, spriteName);
            if (neighbourEntity != this)
            {//修改了别的实体，也刷新别的实体的Mesh
                neighbourEntity.SetDirty();
            }
        }

        protected string GetNeighbourRoadName(MatchGrid.Cell cell, int xOffset, int zOffset)
        {
            MatchGrid.Cell neighbour = mManager.OwnerMatchGrid.GetCellWithGridCoord(cell.x + xOffset, cell.z + zOffset);
            if (neighbour == null)
            {
                return string.Empty;
            }

            // This is the name last stored on that cell by OnCellRoadChange.
            return neighbour.CachedSpriteName;
        }

        /// <summary>
        /// Sides are indexed 0 top, 1 right, 2 down, 3 left. Four matches give Cross. Three give T,
        /// rotated by the missing side: top 180, right 270, down 0, left 90. Two opposite matches
        /// give a straight road, two adjacent give RightAngle, one gives a straight road along that
        /// axis, and none gives Horizontal at 0.
        /// </summary>
        protected ERoadDir GetCellRoadDir(MatchGrid.Cell cell, string spriteName, out int degree)
        {
            //name的同名判断，不一定是名字相同，有些名字可以互通
            if (spriteName.Contains("field") || spriteName == GroundAtlasManager.Instance().GetRoadDefaultName())
            {//特殊处理Field，因为可能有多种田，无法用相同名字来判定
                degree = 0;
                return ERoadDir.Horizontal;
            }

                // This holds the left neighbour at (-1,0).
                string leftName = GetNeighbourRoadName(cell, -1, 0);
            string rightName = GetNeighbourRoadName(cell, 1, 0);
            string topName = GetNeighbourRoadName(cell, 0, 1);
            string downName = GetNeighbourRoadName(cell, 0, -1);
            bool[] directionNeighbour = new bool[4];//0-top，1-right，2-down，3-left
            directionNeighbour[0] = spriteName.Equals(topName); 
            directionNeighbour[1] = spriteName.Equals(rightName);
            directionNeighbour[2] = spriteName.Equals(downName);
            directionNeighbour[3] = spriteName.Equals(leftName);

            List<int> matchingSides = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                if (directionNeighbour[i])
                {
                    matchingSides.Add(i);
                }
            }

            ERoadDir dir = ERoadDir.Horizontal;
            degree = 0;
            if (matchingSides.Count == 4)
            {
                dir = ERoadDir.Cross;
            }
            else if (matchingSides.Count == 3)
            {
                dir = ERoadDir.T;
                for (int i = 0; i < 4; i++)
                {//四个方向，少了谁，就是谁是起始方向
                    if(matchingSides.Contains(i) == false)
                    {
                        switch (i)
                        {
                            case 0:
                                degree = 180;
                                break;
                            case 1:
                                degree = 270;
                                break;
                            case 2:
                                degree = 0;
                                break;
                            case 3:
                                degree = 90;
                                break;
                        }
                        break;
                    }
                }
            }
            else if(matchingSides.Count == 2)
            {
                int first = matchingSides[0];
                int second = matchingSides[1];
                // matchingSides is ascending, so the only opposite pairs are (0,2), which is vertical,
                // and (1,3), which is horizontal.
                if (second == first + 2)
                {//完全反向的两段路
                    if (first == 0)
                    {
                        dir = ERoadDir.Vertical;
                    }
                    else
                    {
                        dir = ERoadDir.Horizontal;
                    }
                }
                else
                {
                    // Adjacent pairs, in ascending order: (0,1) gives 90, (1,2) gives 180, (2,3)
                    // gives 270, and (0,3) falls through to 0. Example: a road continuing right
                    // and down is RightAngle at 180.
                    dir = ERoadDir.RightAngle;
                    //Right angle the must be continuous
                    if (second == 1)
                    {
                        degree = 90;
                    }
                    else if (second == 2)
                    {
                        degree = 180;
                    }
                    else if(second == 3 && first == 2)
                    {
                        degree = 270;
                    }
                    else
                    {
                        degree = 0;
                    }
                }
            }
            else if(matchingSides.Count == 1)
            {
                // A single matching side still straightens the road toward it: top or down gives
                // Vertical, right or left gives Horizontal.
                if (matchingSides[0] == 0 || matchingSides[0] == 2)
                {
                    dir = ERoadDir.Vertical;
                }
                else
                {
                    dir = ERoadDir.Horizontal;
                }
            }

            return dir;
        }

        protected void UpdateCellRoad(MatchGrid.Cell cell, string spriteName)
        {
            int degree = 0;
            ERoadDir dir = GetCellRoadDir(cell, spriteName, out degree);
            GroundAtlasInfo atlasInfo = GroundAtlasManager.Instance().GetRoadSpriteInfo(spriteName, dir);
            // Flips y into UV space as UpdateCellUV does, so afterwards left.y is the upper v and
            // right.y the lower v.
            atlasInfo.atlasStart.y = 1.0f - atlasInfo.atlasStart.y;
            atlasInfo.atlasEnd.y = 1.0f - atlasInfo.atlasEnd.y;
            Vector2 left = atlasInfo.atlasStart;
            Vector2 right = atlasInfo.atlasEnd;

            int x = cell.x - mXStart;
            int z = cell.z - mZStart;
            int cellIndex = z * mManager.MaxCellCountPerEntity + x;
            int firstVertexIndex = cellIndex * 2;
            int firstIndexIndex = firstVertexIndex * 2;

            // Degree 0 places the sprite in the same corner order as UpdateCellUV. Each further 90
            // gives vertex k the UV that vertex k + 1 (mod 4) had at 0, and any other degree
            // leaves the road UVs unchanged. Only z and w are written.
            switch (degree)
            {
                //0~7  顶点为起点
                case 0:
                    mUVList[firstIndexIndex] = new Vector4(mUVList[firstIndexIndex].x, mUVList[firstIndexIndex].y, left.x, left.y);
                    mUVList[firstIndexIndex + 1] = new Vector4(mUVList[firstIndexIndex+1].x, mUVList[firstIndexIndex + 1].y, left.x, right.y);
                    mUVList[firstIndexIndex + 2] = new Vector4(mUVList[firstIndexIndex+2].x, mUVList[firstIndexIndex + 2].y, right.x, right.y);
                    mUVList[firstIndexIndex + 3] = new Vector4(mUVList[firstIndexIndex+3].x, mUVList[firstIndexIndex + 3].y, right.x, left.y);
                    break;
                //顺时针90度
                case 90:
                    mUVList[firstIndexIndex] = new Vector4(mUVList[firstIndexIndex].x, mUVList[firstIndexIndex].y, left.x, right.y);
                    mUVList[firstIndexIndex + 1] = new Vector4(mUVList[firstIndexIndex+1].x, mUVList[firstIndexIndex + 1].y, right.x, right.y);
                    mUVList[firstIndexIndex + 2] = new Vector4(mUVList[firstIndexIndex+2].x, mUVList[firstIndexIndex + 2].y, right.x, left.y);
                    mUVList[firstIndexIndex + 3] = new Vector4(mUVList[firstIndexIndex+3].x, mUVList[firstIndexIndex + 3].y, left.x, left.y);
                    break;
                case 180:
                    mUVList[firstIndexIndex] = new Vector4(mUVList[firstIndexIndex].x, mUVList[firstIndexIndex].y, right.x, right.y);
                    mUVList[firstIndexIndex + 1] = new Vector4(mUVList[firstIndexIndex+1].x, mUVList[firstIndexIndex + 1].y, right.x, left.y);
                    mUVList[firstIndexIndex + 2] = new Vector4(mUVList[firstIndexIndex+2].x, mUVList[firstIndexIndex + 2].y, left.x, left.y);
                    mUVList[firstIndexIndex + 3] = new Vector4(mUVList[firstIndexIndex+3].x, mUVList[firstIndexIndex + 3].y, left.x, right.y);
                    break;
                case 270:
                    mUVList[firstIndexIndex] = new Vector4(mUVList[firstIndexIndex].x, mUVList[firstIndexIndex].y, right.x, left.y);
                    mUVList[firstIndexIndex + 1] = new Vector4(mUVList[firstIndexIndex+1].x, mUVList[firstIndexIndex + 1].y, left.x, left.y);
                    mUVList[firstIndexIndex + 2] = new Vector4(mUVList[firstIndexIndex+2].x, mUVList[firstIndexIndex + 2].y, left.x, right.y);
                    mUVList[firstIndexIndex + 3] = new Vector4(mUVList[firstIndexIndex+3].x, mUVList[firstIndexIndex + 3].y, right.x, right.y);
                    break;
                default:
                    break;
            }
        }

        public void OnCellRoadChange(MatchGrid.Cell cell, string spriteName)
        {
            // Empty names are ignored, so this path never caches an empty road name.
            if (string.IsNullOrEmpty(spriteName))
            {
                return;
            }

            //自己的
            UpdateCellRoad(cell, spriteName);

            // The name is cached after this cell's own shape is computed but before the neighbours
            // run, so each neighbour's GetCellRoadDir sees this cell as a match.
            cell.CachedSpriteName = spriteName;

            //neighbour
            UpdateNeighbourRoad(cell, -1, 0, spriteName);
            UpdateNeighbourRoad(cell, 1, 0, spriteName);
            UpdateNeighbourRoad(cell, 0, 1, spriteName);
            UpdateNeighbourRoad(cell, 0, -1, spriteName);

            //刷新自己,Mesh MeshFilter MeshRenderer
            SetDirty();
        }

        /// <summary>
        /// Unity calls this every frame, so pending edits from this entity or its neighbours reach
        /// the mesh at most once per frame.
        /// </summary>
        public void Update()
        {
            if(IsDirty())
            {
                RefreshMesh();
            }
        }

        public static int GetGroundTypeCount(COW.EMapType location)
        {
            switch (location)
            {
                case COW.EMapType.Farm:
                    return 3;
                case COW.EMapType.Cave:
                    return 2;
                case COW.EMapType.Barn:
                case COW.EMapType.House:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// These letters are the first characters of ground atlas names. The farm, cave and barn or
        /// house defaults 'g', 'l' and 'o' match GroundAtlasManager.defaultNames, and any other map
        /// type gives '_'.
        /// </summary>
        public static char FromTypeToChar(EGroundType groundType, COW.EMapType location)
        {
            if (location == COW.EMapType.Farm)//Farm有三种类型
            {
                switch (groundType)
                {
                    case EGroundType.ENoGrass:
                        return 'n';
                    case EGroundType.EGrass:
                        return 'g';
                    case EGroundType.EHoedField:
                        return 'h';
                    default:
                        return 'g';
                }
            }
            else if (location == COW.EMapType.Cave)
            {
                switch (groundType)
                {
                    case EGroundType.ENoGrass:
                        return 'l';
                    case EGroundType.EGrass:
                        return 'd';
                    default:
                        return 'l';
                }
            }
            else if (location == COW.EMapType.Barn || location == COW.EMapType.House)
            {
                switch (groundType)
                {
                    case EGroundType.FarmGround_Count:
                        return 'o';
                    case EGroundType.EFloor1:
                        return 'p';
                    default:
                        return 'o';
                }
            }
            else
            {
                return '_';
            }
        }

        /// <summary>
        /// Returns the same letter as FromTypeToChar for every type and map;
        /// UpdateSpriteNameForNeighbour uses it for neighbour letters.
        /// </summary>
        public static char FromTypeToCharForNeighbour(EGroundType groundType, COW.EMapType location)
        {
            if (location == COW.EMapType.Farm)//Farm有三种类型
            {
                switch (groundType)
                {
                    case EGroundType.ENoGrass:
                        return 'n';
                    case EGroundType.EGrass:
                        return 'g';
                    case EGroundType.EHoedField:
                        return 'h';
                    default:
                        return 'g';
                }
            }
            else if(location == COW.EMapType.Cave)
            {
                switch (groundType)
                {
                    case EGroundType.ENoGrass:
                        return 'l';
                    case EGroundType.EGrass:
                        return 'd';
                    default:
                        return 'l';
                }
            }
            else if (location == COW.EMapType.Barn || location == COW.EMapType.House)
            {
                switch (groundType)
                {
                    case EGroundType.FarmGround_Count:
                        return 'o';
                    case EGroundType.EFloor1:
                        return 'p';
                    default:
                        return 'o';
                }
            }
            else
            {
                return '_';
            }
        }
    }
}
