/*
 * Contracts between a path planner, the world it searches and the agents that ask for paths.
 * IPlanningWorld exposes nodes by integer index with neighbor, cost and blocking queries, and
 * IPathTerrain adds conversion between positions and indices plus portals for smoothing a rough
 * path. An agent supplies its foot position and receives either the finished request or a failure
 * call, and the request returns its solution as nodes or as positions on a given terrain.
 */
using System.Collections.Generic;
using SimpleAI.Planning;
using UnityEngine;

namespace SimpleAI.Navigation
{
    public interface IHeightmap
    {
        float SampleHeight(Vector3 position);
    }

    public interface INavTarget
    {
        Vector3 GetNavTargetPosition(Vector3 startPos);
    }

    public interface IPathAgent
    {
        Vector3 GetPathAgentFootPos(Vector3 goalPos);
        void OnPathAgentRequestSucceeded(IPathRequestQuery request);
        void OnPathAgentRequestFailed();
    }

    public interface IPathRequestQuery
    {
        List<Node> GetSolutionPath();
        Vector3[] GetSolutionPath(IPathTerrain world);
        Vector3 GetStartPos();
        Vector3 GetGoalPos();
        IPathAgent GetPathAgent();
        bool HasCompleted();
        bool HasSuccessfullyCompleted();
        bool HasFailed();
    }

    public interface IPlanningWorld
    {
        /// <summary>
        /// Because neighbors is passed by ref, an implementation may replace the array, so callers
        /// must read the variable after the call.
        /// </summary>
        int GetNeighbors(int index, ref int[] neighbors);
        int GetNumNodes();
        float GetHCost(int startNodeIndex, int destNodeIndex);
        float GetGCost(int startNodeIndex, int destNodeIndex);
        bool IsNodeBlocked(int index);
    }

    public interface IPathTerrain : IPlanningWorld
    {
        int GetPathNodeIndex(Vector3 pos);
        Vector3 GetPathNodePos(int index);
        void ComputePortalsForPathSmoothing(Vector3[] roughPath, out Vector3[] aPortalLeftEndPts, out Vector3[] aPortalRightEndPts);
        bool IsInBounds(Vector3 position);
        Vector3 GetValidPathFloorPos(Vector3 position, Vector3 startPos);
        float GetTerrainHeight(Vector3 position);
    }
}
