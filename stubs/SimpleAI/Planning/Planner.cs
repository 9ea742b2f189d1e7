// Stand-in for the path planner of SimpleAI.Planning (SimpleAI grid-navigation plug-in for Unity): an A* search over
// any IPlanningWorld (nodes, neighbours, blocked nodes, G and H costs). Nodes are kept between searches and stamped
// with the search they belong to, so a search costs only the nodes it touches.
using System.Collections.Generic;
using SimpleAI.Navigation;

namespace SimpleAI.Planning
{
    public class Planner
    {
        private const int MaxNeighbors = 8;

        private IPlanningWorld m_world;
        private Node[] m_nodes;
        private int m_searchId;
        private int[] m_neighbors = new int[MaxNeighbors];

        public Planner(IPlanningWorld world)
        {
            m_world = world;
            m_nodes = new Node[world.GetNumNodes()];
        }

        public IPlanningWorld World
        {
            get { return m_world; }
        }

        /// <summary>
        /// Returns the nodes from start to goal (both included), or null when the goal cannot be reached.
        /// The start node may itself be blocked (an agent standing on a cell edge); the goal may not.
        /// </summary>
        public List<Node> Solve(int startIndex, int goalIndex)
        {
            int numNodes = m_world.GetNumNodes();
            if (startIndex < 0 || startIndex >= numNodes || goalIndex < 0 || goalIndex >= numNodes)
                return null;
            if (m_world.IsNodeBlocked(goalIndex))
                return null;
            if (m_nodes.Length != numNodes)
                m_nodes = new Node[numNodes];

            m_searchId++;
            PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
            Node start = Touch(startIndex);
            start.G = 0.0f;
            start.H = m_world.GetHCost(startIndex, goalIndex);
            start.Parent = null;
            open.Enqueue(start, start.F);

            while (open.Count > 0)
            {
                Node current = open.Dequeue();
                if (current.Closed)
                    continue;
                current.Closed = true;
                if (current.Index == goalIndex)
                    return BuildPath(current);

                int count = m_world.GetNeighbors(current.Index, ref m_neighbors);
                for (int i = 0; i < count; i++)
                {
                    int neighborIndex = m_neighbors[i];
                    if (m_world.IsNodeBlocked(neighborIndex))
                        continue;
                    Node neighbor = Touch(neighborIndex);
                    if (neighbor.Closed)
                        continue;
                    float g = current.G + m_world.GetGCost(current.Index, neighborIndex);
                    if (neighbor.Parent != null || neighbor == start)
                    {
                        if (g >= neighbor.G)
                            continue;
                    }
                    neighbor.G = g;
                    neighbor.H = m_world.GetHCost(neighborIndex, goalIndex);
                    neighbor.Parent = current;
                    open.Enqueue(neighbor, neighbor.F);
                }
            }
            return null;
        }

        private Node Touch(int index)
        {
            Node node = m_nodes[index];
            if (node == null)
            {
                node = new Node(index);
                m_nodes[index] = node;
            }
            if (node.SearchId != m_searchId)
            {
                node.SearchId = m_searchId;
                node.Closed = false;
                node.Parent = null;
                node.G = 0.0f;
                node.H = 0.0f;
            }
            return node;
        }

        private static List<Node> BuildPath(Node goal)
        {
            List<Node> path = new List<Node>();
            for (Node node = goal; node != null; node = node.Parent)
                path.Add(node);
            path.Reverse();
            return path;
        }
    }
}
