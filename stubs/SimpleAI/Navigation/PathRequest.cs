// Stand-in for the path request of SimpleAI.Navigation (SimpleAI grid-navigation plug-in for Unity): one query from
// an agent's start to a goal, with its state and, once solved, the node path and its world positions.
using System.Collections.Generic;
using SimpleAI.Planning;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathRequest : IPathRequestQuery
    {
        private enum EStatus
        {
            InProgress,
            Succeeded,
            Failed,
        }

        private Vector3 m_startPos;
        private Vector3 m_goalPos;
        private IPathAgent m_agent;
        private List<Node> m_solution;
        private EStatus m_status = EStatus.InProgress;

        public PathRequest(Vector3 startPos, Vector3 goalPos, IPathAgent agent)
        {
            m_startPos = startPos;
            m_goalPos = goalPos;
            m_agent = agent;
        }

        public void SetSolution(List<Node> solution)
        {
            m_solution = solution;
            m_status = solution != null ? EStatus.Succeeded : EStatus.Failed;
        }

        public List<Node> GetSolutionPath()
        {
            return m_solution;
        }

        /// <summary>
        /// The cell centres of the solution, except that the first point is the start and the last the goal (both put
        /// on the floor); null without a solution.
        /// </summary>
        public Vector3[] GetSolutionPath(IPathTerrain world)
        {
            if (m_solution == null || world == null)
                return null;
            Vector3[] path = new Vector3[m_solution.Count];
            for (int i = 0; i < m_solution.Count; i++)
                path[i] = world.GetPathNodePos(m_solution[i].Index);
            if (path.Length > 0)
            {
                path[0] = world.GetValidPathFloorPos(m_startPos, m_startPos);
                path[path.Length - 1] = world.GetValidPathFloorPos(m_goalPos, m_startPos);
            }
            return path;
        }

        public Vector3 GetStartPos()
        {
            return m_startPos;
        }

        public Vector3 GetGoalPos()
        {
            return m_goalPos;
        }

        public IPathAgent GetPathAgent()
        {
            return m_agent;
        }

        public bool HasCompleted()
        {
            return m_status != EStatus.InProgress;
        }

        public bool HasSuccessfullyCompleted()
        {
            return m_status == EStatus.Succeeded;
        }

        public bool HasFailed()
        {
            return m_status == EStatus.Failed;
        }
    }
}
