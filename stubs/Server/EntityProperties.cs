// Stand-in for the game server's visual property sender (second part of the stand-in server): writes one slot's
// properties in the form DecodeProperties.DecodeVisualProperties reads them: slot byte, 2 association bits, a relative
// time flag, the position (ActionPosition, x and y not 0) behind the root's payload bit, then the discreet group: the
// client's own property tree (TVPNodeClient.BuildTree), one presence bit a node, each present leaf's value as the
// ActionSint64 of its index writes it (the sheet node, NEPropertyType.EntityUID, adds the alias flag and the NPC alias).
using System.Collections.Generic;
using ZenraLix;

namespace GameServer
{
    public static class EntityProperties
    {
        static readonly TVPNodeClient Tree = BuildTree();

        static TVPNodeClient BuildTree()
        {
            ActionSint64.RegisterNumericProperties4Triton3();
            TVPNodeClient root = new TVPNodeClient();
            root.BuildTree();
            return root;
        }

        /// <summary>
        /// Writes slot's record. position: server x, y, z (null: none); values: property index -> 64-bit value (the
        /// sheet property's low 32 bits are the sheet id, the high 32 bits the data set index).
        /// </summary>
        public static void Write(BitMemStream s, byte slot, uint associationBits, int[] position, IDictionary<byte, long> values, uint alias = 0)
        {
            s.Serial(ref slot);
            s.Serial(ref associationBits, 2);
            bool hasRelTime = false;
            s.Serial(ref hasRelTime);

            bool hasPosition = position != null;
            s.Serial(ref hasPosition);
            if (hasPosition)
            {
                ActionPosition p = new ActionPosition();
                p.Position[0] = position[0];
                p.Position[1] = position[1];
                p.Position[2] = position[2];
                p.Pack(ref s);
            }

            TVPNodeClient discreet = Tree.Right;
            bool hasDiscreet = values != null && values.Count > 0;
            s.Serial(ref hasDiscreet);
            if (!hasDiscreet) return;
            // The EntityUID shortcut on the left child stays unused: a sheet sent there is stored but makes no entity.
            bool shortcut = false;
            s.Serial(ref shortcut);
            WriteNode(s, discreet.Right, values, alias);
        }

        static bool Holds(TVPNodeClient node, IDictionary<byte, long> values)
        {
            if (node == null) return false;
            if (node.isLeaf()) return values.ContainsKey(node.PropIndex);
            return Holds(node.Left, values) || Holds(node.Right, values);
        }

        static void WriteNode(BitMemStream s, TVPNodeClient node, IDictionary<byte, long> values, uint alias)
        {
            bool present = Holds(node, values);
            s.Serial(ref present);
            if (!present) return;
            if (node.isLeaf())
            {
                WriteValue(s, node.PropIndex, values[node.PropIndex], alias);
                return;
            }
            if (node.Left != null) WriteNode(s, node.Left, values, alias);
            if (node.Right != null) WriteNode(s, node.Right, values, alias);
        }

        static void WriteValue(BitMemStream s, byte index, long value, uint alias)
        {
            if (index == (byte)NEPropertyType.VisualState)
            {
                // A target list: a ushort count and the slots (none here).
                ushort none = 0;
                s.Serial(ref none);
                return;
            }
            ActionSint64 action = new ActionSint64();
            action.SetNbBits(index);
            ulong v = (ulong)value;
            s.Serial(ref v, (int)action.Size());
            if (index == (byte)NEPropertyType.EntityUID)
            {
                bool hasAlias = alias != 0;
                s.Serial(ref hasAlias);
                if (hasAlias) s.Serial(ref alias);
            }
        }
    }
}
