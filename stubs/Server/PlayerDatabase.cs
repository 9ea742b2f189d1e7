// Stand-in for the game server's side of the player database (second part of the stand-in server): writes the deltas
// the client applies with DBRoot.ReadDelta (DB_INIT:PLR, DB_UPD_PLR). The schema is the shipped config/database file,
// read with the client's DBXMLManager; the numbering follows how DBRoot lays it out (DBRoot.Nodes.cs): the root's
// children are numbered per bank, each branch's children (branches first, then leaves, repeated ones expanded) by
// their place in BitsForCount(count) bits; a leaf's value takes LeafValueBits(type) bits, the high part first.
using System;
using System.Collections.Generic;
using System.IO;
using ZenraLix;

namespace GameServer
{
    public class PlayerDatabase
    {
        class Node
        {
            public string Name;
            public bool IsLeaf;
            public bool Atomic;
            public uint Type;
            public uint Bank = 4;
            public List<Node> Children = new List<Node>();
        }

        readonly Node mRoot = new Node { Name = "SERVER" };
        // Per first-level node: its bank and its index within the bank.
        readonly Dictionary<Node, KeyValuePair<uint, uint>> mBankIndex = new Dictionary<Node, KeyValuePair<uint, uint>>();
        readonly int[] mBankBits = new int[4];

        /// <summary>Reads the schema (the bytes of config/database).</summary>
        public PlayerDatabase(byte[] schema)
        {
            DBXMLManager xml = new DBXMLManager();
            if (!xml.Init(schema)) throw new InvalidDataException("PlayerDatabase: the database schema does not read");
            DbBranch root = xml.RootBranch;
            Build(mRoot, root, false);
            uint[] counts = new uint[4];
            foreach (Node first in mRoot.Children)
            {
                if (first.Bank >= 4) continue;
                mBankIndex[first] = new KeyValuePair<uint, uint>(first.Bank, counts[first.Bank]++);
            }
            for (int bank = 0; bank < 3; bank++) mBankBits[bank] = BitsForCount((int)counts[bank]);
        }

        public static PlayerDatabase Load(string dataRoot)
        {
            return new PlayerDatabase(File.ReadAllBytes(Path.Combine(dataRoot, "Raw", "DataIOS", "config.ab", "config", "database.bytes")));
        }

        static void Build(Node node, DbBranch branch, bool atomic)
        {
            bool isAtom = atomic || branch.mIsAtom;
            node.Atomic = isAtom;
            foreach (DbBranch b in branch.mBranchChildren)
            {
                int count = b.mCount == 0 ? 1 : b.mCount;
                for (int j = 0; j < count; j++)
                {
                    Node child = new Node { Name = RepeatedName(b.mName, b.mCount, j), Bank = b.mBank };
                    Build(child, b, isAtom);
                    node.Children.Add(child);
                }
            }
            foreach (DbLeaf l in branch.mLeafChildren)
            {
                int count = l.mCount == 0 ? 1 : l.mCount;
                for (int j = 0; j < count; j++)
                    node.Children.Add(new Node { Name = RepeatedName(l.mName, l.mCount, j), IsLeaf = true, Type = l.mType, Bank = l.mBank, Atomic = isAtom });
            }
        }

        static string RepeatedName(string name, int count, int index)
        {
            if (name == "-1") name = string.Empty;
            return count == 0 ? name : name + index;
        }

        static int BitsForCount(int count)
        {
            if (count <= 0) return 0;
            int numBits = 1;
            while (count > (1 << numBits)) ++numBits;
            return numBits;
        }

        static int LeafValueBits(uint type)
        {
            if (type >= 1 && type <= 64) return (int)type;
            if (type >= 65 && type <= 128) return (int)type - 64;
            if (type == 129) return 32;
            return 64;
        }

        /// <summary>True when the schema has a leaf at path (e.g. "USER:LEVEL").</summary>
        public bool Has(string path)
        {
            Node n = mRoot;
            foreach (string part in path.Split(':'))
            {
                n = n.Children.Find(c => c.Name == part);
                if (n == null) return false;
            }
            return n.IsLeaf;
        }

        /// <summary>Writes one delta entry: the path of a leaf of bank PLR and its value.</summary>
        public void WriteEntry(BitMemStream s, string path, long value)
        {
            string[] parts = path.Split(':');
            Node node = mRoot.Children.Find(c => c.Name == parts[0]);
            KeyValuePair<uint, uint> bankIndex;
            if (node == null || !mBankIndex.TryGetValue(node, out bankIndex) || bankIndex.Key != (uint)TDBBank.CDBPlayer)
                throw new ArgumentException("PlayerDatabase: no first-level node " + parts[0] + " in bank PLR");
            uint index = bankIndex.Value;
            if (mBankBits[bankIndex.Key] > 0) s.Serial(ref index, mBankBits[bankIndex.Key]);
            for (int i = 1; i < parts.Length; i++)
            {
                if (node.IsLeaf || node.Atomic) throw new ArgumentException("PlayerDatabase: " + path + " goes through a leaf or an atomic branch");
                int childIndex = node.Children.FindIndex(c => c.Name == parts[i]);
                if (childIndex < 0) throw new ArgumentException("PlayerDatabase: no " + path);
                uint ci = (uint)childIndex;
                int bits = BitsForCount(node.Children.Count);
                if (bits > 0) s.Serial(ref ci, bits);
                node = node.Children[childIndex];
            }
            if (!node.IsLeaf) throw new ArgumentException("PlayerDatabase: " + path + " is not a leaf");
            int valueBits = LeafValueBits(node.Type);
            ulong v = (ulong)value;
            if (valueBits > 32)
            {
                uint high = (uint)(v >> 32) & (valueBits >= 64 ? uint.MaxValue : ((1u << (valueBits - 32)) - 1));
                uint low = (uint)v;
                s.Serial(ref high, valueBits - 32);
                s.Serial(ref low, 32);
            }
            else
            {
                uint low = (uint)v & (valueBits >= 32 ? uint.MaxValue : ((1u << valueBits) - 1));
                s.Serial(ref low, valueBits);
            }
        }

        /// <summary>A DB_INIT / DB_UPD body after the message name: the server tick, the entry count, the entries.</summary>
        public void WriteDelta(BitMemStream s, uint serverTick, IList<KeyValuePair<string, long>> values)
        {
            s.Serial(ref serverTick);
            ushort count = 0;
            foreach (KeyValuePair<string, long> kv in values) if (Has(kv.Key)) count++;
            s.Serial(ref count);
            foreach (KeyValuePair<string, long> kv in values)
                if (Has(kv.Key)) WriteEntry(s, kv.Key, kv.Value);
        }
    }
}
