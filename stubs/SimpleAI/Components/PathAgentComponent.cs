// Stand-in for PathAgentComponent (SimpleAI grid-navigation plug-in for Unity): the IPathAgent of a moving object. It
// asks its path manager for paths from its feet and hands the answers to the object's NavigationAgentComponent.
using SimpleAI.Navigation;
using UnityEngine;

public class PathAgentComponent : MonoBehaviour, IPathAgent
{
    public PathManagerComponent m_pathManager;

    private IPathRequestQuery m_query;

    public IPathRequestQuery PathRequestQuery
    {
        get { return m_query; }
    }

    public bool RequestPath(Vector3 goalPos)
    {
        if (m_pathManager == null)
            return false;
        m_query = m_pathManager.RequestPathToPosition(goalPos, this);
        return m_query != null;
    }

    public Vector3 GetPathAgentFootPos(Vector3 goalPos)
    {
        return transform.position;
    }

    public void OnPathAgentRequestSucceeded(IPathRequestQuery request)
    {
        m_query = request;
        NavigationAgentComponent navigationAgent = GetComponent<NavigationAgentComponent>();
        if (navigationAgent != null)
            navigationAgent.OnPathRequestSucceeded(request);
    }

    public void OnPathAgentRequestFailed()
    {
        m_query = null;
        NavigationAgentComponent navigationAgent = GetComponent<NavigationAgentComponent>();
        if (navigationAgent != null)
            navigationAgent.OnPathRequestFailed();
    }
}
