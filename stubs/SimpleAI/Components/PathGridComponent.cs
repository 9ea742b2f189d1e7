// Stand-in for PathGridComponent (SimpleAI grid-navigation plug-in for Unity): puts a PathGrid of the set size at
// the object's position.
using SimpleAI.Navigation;
using UnityEngine;

public class PathGridComponent : MonoBehaviour
{
    public int m_numberOfRows = 10;
    public int m_numberOfColumns = 10;
    public float m_cellSize = 1.0f;

    protected PathGrid m_pathGrid;

    public PathGrid PathGrid
    {
        get
        {
            if (m_pathGrid == null)
                BuildGrid();
            return m_pathGrid;
        }
    }

    protected virtual void Awake()
    {
        BuildGrid();
    }

    protected virtual void BuildGrid()
    {
        m_pathGrid = new PathGrid(transform.position, m_numberOfRows, m_numberOfColumns, m_cellSize);
    }
}
