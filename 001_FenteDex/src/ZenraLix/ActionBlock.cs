namespace ZenraLix
{
    /// <summary>
    /// The actions sent together in one packet. On the wire: the uint Cycle, then each action
    /// after a set presence bit (as ActionFactory.Pack writes it), and a clear bit at the end, the
    /// same run form the server's action blocks take.
    /// </summary>
    public class ActionBlock
    {
        public uint Cycle;
        public Action[] Actions = new Action[16];
        public int ActionCount;

        public void AddAction(Action action)
        {
            if (ActionCount == Actions.Length)
            {
                System.Array.Resize(ref Actions, Actions.Length * 2);
            }
            Actions[ActionCount++] = action;
        }

        public void Reset()
        {
            for (int i = 0; i < ActionCount; i++)
            {
                Actions[i] = null;
            }
            ActionCount = 0;
            Cycle = 0;
        }

        /// <summary>
        /// Reading replaces the actions with those in the stream; ActionFactory hands out shared
        /// instances, so two read actions of the same kind are one object.
        /// </summary>
        public void Serial(ref BitMemStream msg)
        {
            msg.Serial(ref Cycle);
            if (msg.IsReading)
            {
                ActionCount = 0;
                while (true)
                {
                    bool present = false;
                    msg.Serial(ref present);
                    if (!present)
                    {
                        break;
                    }
                    Action action = ActionFactory.Unpack(ref msg);
                    if (action != null)
                    {
                        AddAction(action);
                    }
                }
            }
            else
            {
                for (int i = 0; i < ActionCount; i++)
                {
                    bool present = true;
                    msg.Serial(ref present);
                    ActionFactory.Pack(Actions[i], ref msg);
                }
                bool end = false;
                msg.Serial(ref end);
            }
        }
    }
}
