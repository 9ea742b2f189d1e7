// Stand-in for PathManagerComponent (SimpleAI grid-navigation plug-in for Unity): the scene's one path service. It
// answers an agent's request on the terrain of its grid component with an A* search and tells the agent the result.
using SimpleAI.Navigation;
using SimpleAI.Planning;
using System.Collections.Generic;
using UnityEngine;

public class PathManagerComponent : MonoBehaviour
{
    public static PathManagerComponent instance;

    public PathGridComponent m_pathTerrainComponent;

    private Planner m_planner;

    public IPathTerrain PathTerrain
    {
        get
        {
            if (m_pathTerrainComponent == null)
                m_pathTerrainComponent = GetComponent<PathGridComponent>();
            return m_pathTerrainComponent != null ? m_pathTerrainComponent.PathGrid : null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Solves at once; the agent hears OnPathAgentRequestSucceeded or OnPathAgentRequestFailed before this returns.
    /// </summary>
    public IPathRequestQuery RequestPathToPosition(Vector3 goalPos, IPathAgent agent)
    {
        IPathTerrain terrain = PathTerrain;
        Vector3 startPos = agent.GetPathAgentFootPos(goalPos);
        PathRequest request = new PathRequest(startPos, goalPos, agent);
        List<Node> solution = null;
        if (terrain != null)
        {
            if (m_planner == null || m_planner.World != terrain)
                m_planner = new Planner(terrain);
            solution = m_planner.Solve(terrain.GetPathNodeIndex(startPos), terrain.GetPathNodeIndex(goalPos));
        }
        request.SetSolution(solution);
        if (request.HasSuccessfullyCompleted())
            agent.OnPathAgentRequestSucceeded(request);
        else
            agent.OnPathAgentRequestFailed();
        return request;
    }
}
