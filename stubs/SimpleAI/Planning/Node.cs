// Stand-in for SimpleAI.Planning.Node (SimpleAI grid-navigation plug-in for Unity): one search node of the planner,
// bound to a node (cell) index of the planning world; a solved path is a list of these from start to goal.
namespace SimpleAI.Planning
{
    public class Node
    {
        private int m_index;
        private float m_g;
        private float m_h;
        private Node m_parent;
        private int m_searchId;
        private bool m_closed;

        public Node(int index)
        {
            m_index = index;
        }

        public int Index
        {
            get { return m_index; }
        }

        public float G
        {
            get { return m_g; }
            set { m_g = value; }
        }

        public float H
        {
            get { return m_h; }
            set { m_h = value; }
        }

        public float F
        {
            get { return m_g + m_h; }
        }

        public Node Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public int SearchId
        {
            get { return m_searchId; }
            set { m_searchId = value; }
        }

        public bool Closed
        {
            get { return m_closed; }
            set { m_closed = value; }
        }
    }
}
