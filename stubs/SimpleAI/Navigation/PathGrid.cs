// Stand-in for SimpleAI.Navigation.PathGrid (SimpleAI grid-navigation plug-in for Unity): a grid of square cells laid
// on the XZ plane from an origin (columns along X, rows along Z), some of them blocked, with an optional heightmap.
// It is the IPathTerrain the planner searches: a node is a cell, its neighbours are the 8 cells around it (no corner
// cutting past a blocked cell), costs are distances between cell centres.
using SimpleAI.Planning;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathGrid : IPathTerrain
    {
        private const float kEpsilon = 0.0001f;

        private Vector3 m_origin;
        private int m_numberOfRows;
        private int m_numberOfColumns;
        private float m_cellSize;
        private bool[] m_blocked;
        private IHeightmap m_heightmap;

        public PathGrid(Vector3 origin, int numberOfRows, int numberOfColumns, float cellSize)
        {
            m_origin = origin;
            m_numberOfRows = numberOfRows;
            m_numberOfColumns = numberOfColumns;
            m_cellSize = cellSize;
            m_blocked = new bool[numberOfRows * numberOfColumns];
        }

        public Vector3 Origin
        {
            get { return m_origin; }
        }

        public int NumberOfRows
        {
            get { return m_numberOfRows; }
        }

        public int NumberOfColumns
        {
            get { return m_numberOfColumns; }
        }

        public float CellSize
        {
            get { return m_cellSize; }
        }

        public float Width
        {
            get { return m_numberOfColumns * m_cellSize; }
        }

        public float Height
        {
            get { return m_numberOfRows * m_cellSize; }
        }

        public int NumberOfCells
        {
            get { return m_blocked.Length; }
        }

        public IHeightmap Heightmap
        {
            get { return m_heightmap; }
            set { m_heightmap = value; }
        }

        public int GetCellIndex(Vector3 position)
        {
            if (!IsInBounds(position))
                return -1;
            int col = (int)((position.x - m_origin.x) / m_cellSize);
            int row = (int)((position.z - m_origin.z) / m_cellSize);
            if (col >= m_numberOfColumns)
                col = m_numberOfColumns - 1;
            if (row >= m_numberOfRows)
                row = m_numberOfRows - 1;
            return GetCellIndex(row, col);
        }

        public int GetCellIndex(int row, int col)
        {
            if (row < 0 || row >= m_numberOfRows || col < 0 || col >= m_numberOfColumns)
                return -1;
            return row * m_numberOfColumns + col;
        }

        public int GetCellRow(int index)
        {
            return index / m_numberOfColumns;
        }

        public int GetCellColumn(int index)
        {
            return index % m_numberOfColumns;
        }

        public Vector3 GetCellCenter(int index)
        {
            Vector3 center = new Vector3();
            center.x = m_origin.x + (GetCellColumn(index) + 0.5f) * m_cellSize;
            center.z = m_origin.z + (GetCellRow(index) + 0.5f) * m_cellSize;
            center.y = GetTerrainHeight(center);
            return center;
        }

        public bool IsBlocked(int index)
        {
            if (index < 0 || index >= m_blocked.Length)
                return true;
            return m_blocked[index];
        }

        /// <summary>
        /// A position outside the grid counts as blocked.
        /// </summary>
        public bool IsBlocked(Vector3 position)
        {
            return IsBlocked(GetCellIndex(position));
        }

        public void SetBlocked(int index, bool blocked)
        {
            if (index < 0 || index >= m_blocked.Length)
                return;
            m_blocked[index] = blocked;
        }

        public void SetBlocked(Vector3 position, bool blocked)
        {
            SetBlocked(GetCellIndex(position), blocked);
        }

        #region IPlanningWorld
        public int GetNeighbors(int index, ref int[] neighbors)
        {
            if (neighbors == null || neighbors.Length < 8)
                neighbors = new int[8];
            int row = GetCellRow(index);
            int col = GetCellColumn(index);
            int count = 0;
            for (int dr = -1; dr <= 1; dr++)
            {
                for (int dc = -1; dc <= 1; dc++)
                {
                    if (dr == 0 && dc == 0)
                        continue;
                    int neighbor = GetCellIndex(row + dr, col + dc);
                    if (neighbor < 0)
                        continue;
                    if (dr != 0 && dc != 0)
                    {
                        // A diagonal step may not cut the corner of a blocked cell.
                        if (IsBlocked(GetCellIndex(row + dr, col)) || IsBlocked(GetCellIndex(row, col + dc)))
                            continue;
                    }
                    neighbors[count++] = neighbor;
                }
            }
            return count;
        }

        public int GetNumNodes()
        {
            return m_blocked.Length;
        }

        public float GetHCost(int startNodeIndex, int destNodeIndex)
        {
            return CellDistance(startNodeIndex, destNodeIndex);
        }

        public float GetGCost(int startNodeIndex, int destNodeIndex)
        {
            return CellDistance(startNodeIndex, destNodeIndex);
        }

        public bool IsNodeBlocked(int index)
        {
            return IsBlocked(index);
        }
        #endregion

        #region IPathTerrain
        public int GetPathNodeIndex(Vector3 pos)
        {
            return GetCellIndex(pos);
        }

        public Vector3 GetPathNodePos(int index)
        {
            return GetCellCenter(index);
        }

        /// <summary>
        /// One portal per step of the rough path (cell centres): the edge shared by the two cells, or their shared corner
        /// for a diagonal step, given as its left and right end seen in the direction of travel. The last portal is the
        /// last point itself.
        /// </summary>
        public void ComputePortalsForPathSmoothing(Vector3[] roughPath, out Vector3[] aPortalLeftEndPts, out Vector3[] aPortalRightEndPts)
        {
            int count = roughPath == null ? 0 : roughPath.Length;
            aPortalLeftEndPts = new Vector3[count];
            aPortalRightEndPts = new Vector3[count];
            if (count == 0)
                return;
            float halfCell = m_cellSize * 0.5f;
            for (int i = 0; i < count - 1; i++)
            {
                Vector3 from = roughPath[i];
                Vector3 to = roughPath[i + 1];
                Vector3 mid = (from + to) * 0.5f;
                float dx = to.x - from.x;
                float dz = to.z - from.z;
                bool alongX = Mathf.Abs(dx) > kEpsilon;
                bool alongZ = Mathf.Abs(dz) > kEpsilon;
                if (alongX && alongZ)
                {
                    aPortalLeftEndPts[i] = mid;
                    aPortalRightEndPts[i] = mid;
                    continue;
                }
                // Left of the travel direction (dx, dz) on the XZ plane is (-dz, dx).
                Vector3 left = new Vector3(alongZ ? -Mathf.Sign(dz) : 0.0f, 0.0f, alongX ? Mathf.Sign(dx) : 0.0f);
                Vector3 leftEnd = mid + left * halfCell;
                Vector3 rightEnd = mid - left * halfCell;
                leftEnd.y = GetTerrainHeight(leftEnd);
                rightEnd.y = GetTerrainHeight(rightEnd);
                aPortalLeftEndPts[i] = leftEnd;
                aPortalRightEndPts[i] = rightEnd;
            }
            aPortalLeftEndPts[count - 1] = roughPath[count - 1];
            aPortalRightEndPts[count - 1] = roughPath[count - 1];
        }

        public bool IsInBounds(Vector3 position)
        {
            return position.x >= m_origin.x && position.x < m_origin.x + Width
                && position.z >= m_origin.z && position.z < m_origin.z + Height;
        }

        /// <summary>
        /// Pulls a position into the grid and puts it on the floor.
        /// </summary>
        public Vector3 GetValidPathFloorPos(Vector3 position, Vector3 startPos)
        {
            Vector3 pos = position;
            pos.x = Mathf.Clamp(pos.x, m_origin.x, m_origin.x + Width - kEpsilon);
            pos.z = Mathf.Clamp(pos.z, m_origin.z, m_origin.z + Height - kEpsilon);
            pos.y = GetTerrainHeight(pos);
            return pos;
        }

        public float GetTerrainHeight(Vector3 position)
        {
            if (m_heightmap != null)
                return m_heightmap.SampleHeight(position);
            return m_origin.y;
        }
        #endregion

        private float CellDistance(int a, int b)
        {
            float dr = (GetCellRow(a) - GetCellRow(b)) * m_cellSize;
            float dc = (GetCellColumn(a) - GetCellColumn(b)) * m_cellSize;
            return Mathf.Sqrt(dr * dr + dc * dc);
        }
    }
}
