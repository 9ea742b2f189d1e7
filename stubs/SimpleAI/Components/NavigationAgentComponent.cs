// Stand-in for NavigationAgentComponent (SimpleAI grid-navigation plug-in for Unity, a locally modified copy): finds
// a path for its object through the object's PathAgentComponent and passes the found points, with the terrain they
// lie on, to the static findPathSuccessed2 callback the client sets.
using SimpleAI.Navigation;
using UnityEngine;

public class NavigationAgentComponent : MonoBehaviour
{
    public delegate void FindPathSuccessed(Vector3[] pathPos, IPathTerrain pathTerrain);

    public static FindPathSuccessed findPathSuccessed2;

    private Vector3[] m_path;

    public Vector3[] Path
    {
        get { return m_path; }
    }

    /// <summary>
    /// replanInterval is the plug-in's interval for planning again; the client plans again itself, so it is not used.
    /// </summary>
    public bool FindPathToPostion(Vector3 targetPosition, float replanInterval)
    {
        PathAgentComponent pathAgent = GetComponent<PathAgentComponent>();
        if (pathAgent == null)
            return false;
        return pathAgent.RequestPath(targetPosition);
    }

    public void OnPathRequestSucceeded(IPathRequestQuery request)
    {
        PathAgentComponent pathAgent = GetComponent<PathAgentComponent>();
        IPathTerrain terrain = (pathAgent != null && pathAgent.m_pathManager != null) ? pathAgent.m_pathManager.PathTerrain : null;
        m_path = request.GetSolutionPath(terrain);
        if (m_path != null && findPathSuccessed2 != null)
            findPathSuccessed2(m_path, terrain);
    }

    public void OnPathRequestFailed()
    {
        m_path = null;
    }
}
