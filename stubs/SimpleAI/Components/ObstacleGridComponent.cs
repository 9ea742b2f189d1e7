// Stand-in for ObstacleGridComponent (SimpleAI grid-navigation plug-in for Unity): a path grid whose obstacle cells
// (by cell index) are marked blocked when the grid is built.
using UnityEngine;

public class ObstacleGridComponent : PathGridComponent
{
    public int[] m_blockedCells;

    protected override void BuildGrid()
    {
        base.BuildGrid();
        if (m_blockedCells == null)
            return;
        for (int i = 0; i < m_blockedCells.Length; i++)
            m_pathGrid.SetBlocked(m_blockedCells[i], true);
    }
}
