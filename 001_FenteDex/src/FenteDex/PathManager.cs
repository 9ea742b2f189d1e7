using System.Collections.Generic;
using SimpleAI.Navigation;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Path requests of the client (auto path, bots): a request is solved when it is made (AIController.Stop
    /// right after a request leaves no path), else one per frame, on the scene's path grid
    /// (PathManagerComponent); the path goes to OnFindWay. Without a grid, or when no path is found,
    /// the straight line to the goal is given.
    /// </summary>
    public class PathManager : Singleton<PathManager>, IPathAgent
    {
        public delegate void FindWay(Vector3[] pathPos);

        public FindWay OnFindWay;

        private struct Request
        {
            public Vector3 From;
            public Vector3 To;
        }

        private Queue<Request> mRequests = new Queue<Request>();
        private Request mCurrent;

        public PathManager()
        {
        }

        public void MoveToPosition(Vector3 from, Vector3 to)
        {
            Request request = new Request();
            request.From = from;
            request.To = to;
            mRequests.Enqueue(request);
            Update();
        }

        public void Update()
        {
            if (mRequests.Count == 0)
            {
                return;
            }
            mCurrent = mRequests.Dequeue();
            if (PathManagerComponent.instance == null || PathManagerComponent.instance.PathTerrain == null)
            {
                OnPathAgentRequestFailed();
                return;
            }
            PathManagerComponent.instance.RequestPathToPosition(mCurrent.To, this);
        }

        public Vector3 GetPathAgentFootPos(Vector3 goalPos)
        {
            return mCurrent.From;
        }

        public void OnPathAgentRequestSucceeded(IPathRequestQuery request)
        {
            Vector3[] path = request.GetSolutionPath(PathManagerComponent.instance.PathTerrain);
            if (path == null || path.Length == 0)
            {
                OnPathAgentRequestFailed();
                return;
            }
            path[path.Length - 1] = mCurrent.To;
            if (OnFindWay != null)
            {
                OnFindWay(path);
            }
        }

        public void OnPathAgentRequestFailed()
        {
            if (OnFindWay != null)
            {
                OnFindWay(new Vector3[] { mCurrent.To });
            }
        }
    }
}
