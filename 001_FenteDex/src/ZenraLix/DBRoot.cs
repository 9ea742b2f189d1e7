/*
 * Holds the client's copy of the data tree as one unmanaged block of fixed-size DBNodeEx records,
 * addressed by integer node ids. Init creates the name table and the notify queue. BuildClientDb
 * then allocates the block, places the root at id 1, and passes DBXMLManager's RootBranch to
 * AddNode. It then computes per-bank id bit widths, refreshes DBNodeCount and clears the source
 * tree. After that, callers turn names or paths into ids, read and write values through typed
 * accessors that all store a long, apply server deltas with ReadDelta, and register observers that
 * FlushObserversCalls notifies. Clear frees the block.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using FenteDex;

namespace ZenraLix
{
    /// <summary> 
    /// 类DBRoot也类似，不过比较简单，没用到n叉树和数组。它用了几个“指针”
    /// 作为节点池的分配指针 等 
    /// 这是存放Database数据的地方，可以存放占八位的值和占64位（1个long）的值。int值是用占32bit的long值存储的。
    /// </summary>
    public partial class DBRoot : RSingleton<DBRoot>
    {
        /// <summary>
        /// Start of the unmanaged node block; IntPtr.Zero means nothing is allocated, which Clear
        /// checks before freeing.
        /// </summary>
        private IntPtr NodesPtr = IntPtr.Zero;
        private int NodeSize;
        QuickList<string> Names;
        /// <summary>
        /// Next free slot. It starts at 1 so slot 0 is never handed out and id 0 can serve as
        /// NullLeaf and NullBranch.
        /// </summary>
        private int CurNodeCount = 1;
        /// <summary>
        /// Per-node observer lists indexed by node id, created lazily by AddLeafObserver and
        /// AddBranchObserver.
        /// </summary>
        private List<IPropertyObserver>[] mDbObservers;
        /// <summary>
        /// Node ids waiting for FlushObserversCalls; each flush empties it.
        /// </summary>
        private QuickList<int> mActiveObserver;

        public const int VerityNumber = 252645135;

        /// <summary>
        /// The root is the first node CreateNewNodes returns, at slot 1, so path lookups start from
        /// id 1.
        /// </summary>
        public const int ServerNodeID = 1;
        public const int NullLeaf = 0;
        public const int NullBranch = 0;

        /// <summary>
        /// Running counter handed out by MapNodeByBank; each mapped node takes the current value
        /// and advances it by one.
        /// </summary>
        public uint _CDBLastUnifiedIndex = 0;
        public BetterList<uint>[] _CDBBankToUnifiedIndexMapping = new BetterList<uint>[] { new BetterList<uint>(), new BetterList<uint>(), new BetterList<uint>(), new BetterList<uint>() };
        /// <summary>
        /// Per bank, the number of bits needed to number that bank's mapped nodes; BuildBranch
        /// fills only banks 0 to 2.
        /// </summary>
        public int[] _FirstLevelIdBitsByBank = new int[4];
        /// <summary>
        /// Static, so CheckLeafNode and CheckBranchNode can range-check ids without an instance.
        /// After Clear frees a block it is 0, and every id then fails those checks.
        /// </summary>
        public static int MaxNodeCount = 0;

        public void Free()
        {
            Clear();
        }

        /// <summary>
        /// Requires Init to have run, since Names and mActiveObserver are used without a null
        /// check. Once a block has been freed, MaxNodeCount is 0, so observer calls fail their
        /// range check before they reach the nulled mDbObservers.
        /// </summary>
        public void Clear()
        {
            if (NodesPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(NodesPtr);
                NodesPtr = IntPtr.Zero;
                CurNodeCount = 1;
                MaxNodeCount = 0;
            }
            Names.Clear();

            mActiveObserver.Clear();

            mDbObservers = null;
        }

        public void Init()
        {
            // The name table starts with room for 1200 entries; GetNameIndex appends to it as new
            // names appear.
            Names = new QuickList<string>(1200);
            mActiveObserver = new QuickList<int>();
        }

        public bool BuildClientDb()
        {
            bool bSucceeded = false;
            bSucceeded = BuildBranch();
            return bSucceeded;
        }

        /// <summary>
        /// Sizes the block as the XML node count plus two, with slot 0 left unused. Example:
        /// mMaxNodeCount 1000 gives 1002 slots, with ids 1 to 1001 available. Also creates one
        /// observer slot per node id.
        /// </summary>
        unsafe private void InitUnsafe()
        {
            //+1是最大节点数，还+1是无效节点数
            MaxNodeCount = FenteDex.RealSingleton<DBXMLManager>.GetInstance().mMaxNodeCount + 1 + 1;
            CurNodeCount = 1;

            NodeSize = Marshal.SizeOf(typeof(DBNodeEx));
            // AllocHGlobal does not zero the block, so node records hold whatever bytes were there
            // until they are written.
            NodesPtr = Marshal.AllocHGlobal(NodeSize * MaxNodeCount);

            mDbObservers = new List<IPropertyObserver>[MaxNodeCount];
        }

        unsafe private DBNodeEx* CreateNewNodes(int count)
        {
            // Bump allocation from one contiguous block; a request that would pass MaxNodeCount
            // returns null and leaves CurNodeCount unchanged. Example: with CurNodeCount 1, count
            // 3 returns slot 1 and moves the cursor to 4, so the three nodes sit at ids 1, 2 and
            // 3.
            if (CurNodeCount + count > MaxNodeCount)
            {
                return null;
            }

            DBNodeEx* nodesStart = (DBNodeEx*)NodesPtr.ToPointer();
            DBNodeEx* newStart = (DBNodeEx*)((long)nodesStart + (CurNodeCount * sizeof(DBNodeEx)));

            CurNodeCount = CurNodeCount + count;

            return newStart;
        }

        /// <summary>
        /// Steps index records forward from first. This relies on siblings coming from one
        /// CreateNewNodes call, so that they are contiguous.
        /// </summary>
        unsafe private DBNodeEx* GetNextNode(DBNodeEx* first, int index)
        {
            if (index == 0)
            {
                return first;
            }

            DBNodeEx* ret = (DBNodeEx*)((long)first + index * sizeof(DBNodeEx));
            return ret;
        }

        unsafe private bool BuildBranch()
        {
            InitUnsafe();

            DBNodeEx* root = CreateNewNodes(1);
            if (root == null)
            {
                UnityEngine.Debug.LogError("===================== + 1");
                return false;
            }

            // The result of this call is what BuildBranch returns, but the bank widths, count
            // refresh and clear below run either way.
            bool bSucceeded = AddNode(null, root,
                                        0, //nodeIndex
                                        1, //myChildIndex
                                        ref FenteDex.RealSingleton<DBXMLManager>.GetInstance().RootBranch, //dbxml,
                                        null, true, false, 1, "SERVER");

            for (int bankId = 0; bankId < 3; ++bankId)
            {
                // numBits is the smallest width from 1 up with 2^numBits >= numIds, or 0 for an
                // empty bank. Example: 5 ids tries 2 and 4 and stops at 8, giving 3 bits; 1 id
                // gives 1 bit.
                int numIds = _CDBBankToUnifiedIndexMapping[bankId].size;
                int numBits = 0;
                if (numIds > 0)
                {
                    numBits = 1;
                    while (numIds > (1 << numBits))
                        ++numBits;
                }
                _FirstLevelIdBitsByBank[bankId] = numBits;
            }

            // Order matters: UpdateDbNodeCount reads RootBranch, so it must run before the Clear
            // below empties it.
            DBNodeCount.UpdateDbNodeCount();
            //释放临时对象array
            FenteDex.RealSingleton<DBXMLManager>.GetInstance().RootBranch.Clear();

            return bSucceeded;
        }

        /// <summary>
        /// Interns a name. A linear search returns the existing position; otherwise the name is
        /// appended and its new position returned. Every lookup of an unknown name adds it
        /// permanently, so indices stay stable for the table's life. Indices fit a short only while
        /// fewer than 32768 names are stored.
        /// </summary>
        public short GetNameIndex(string name)
        {
            for (int i = 0; i < Names.size; i++)
            {
                if (name != Names[i])
                    continue;

                return (short)i;
            }
            Names.Add(name);
            short index = (short)Names.size;
            index -= 1;
            return index;
        }

        private void MapNodeByBank(uint bank, Boolean clientOnly, int nodeIndex)
        {
            // Banks 4 and above, including DbBranch's default of 4, get no unified index and do
            // not advance the counter.
            if (bank >= 4)
                return;

            _CDBBankToUnifiedIndexMapping[bank].Add(_CDBLastUnifiedIndex);
            ++_CDBLastUnifiedIndex;
        }

        unsafe private int GetNodeId(DBNodeEx* node)
        {
            if (node == null)
                return 0;

            DBNodeEx* nodesStart = (DBNodeEx*)NodesPtr.ToPointer();
            // Inverse of CreateNewNodes: the byte offset from the block start divided by the
            // record size. A null node yields 0, the null id.
            int id = ((int)(node) - (int)(nodesStart)) / NodeSize;
            return id;
        }

        unsafe public void ReadDelta(uint gc, ref BitMemStream s, TDBBank bank)
        {
            ushort size = 0;

            // The delta starts with a ushort entry count, so one call applies at most 65535
            // entries, each through ReadAndMapDeltaUnsafe in stream order.
            s.Serial(ref size);

            for (uint i = 0; i < size; ++i)
            {
                ReadAndMapDeltaUnsafe(gc, ref s, bank);
            }
        }

        public void SetOldValue64(int nodeID, long prop)
        {
            SetOldProperty(nodeID, prop);
        }

        public void SetValue64(int nodeID, long prop)
        {
            SetProperty(nodeID, prop);
        }

        public void SetValue32(int nodeID, int prop)
        {
            // The narrow setters widen to long with sign extension, so SetValue8(-1) stores -1 and
            // the matching getter returns -1.
            long value = prop;
            SetProperty(nodeID, value);
        }

        public void SetValue16(int nodeID, short prop)
        {
            long value = prop;
            SetProperty(nodeID, value);
        }

        public void SetValue8(int nodeID, sbyte prop)
        {
            long value = prop;
            SetProperty(nodeID, value);
        }

        public void SetValueBool(int nodeID, bool prop)
        {
            // true is stored as 1 and false as 0; GetValueBool treats any non-zero value as true.
            long value = Convert.ToInt64(prop);
            SetProperty(nodeID, value);
        }

        public long GetValue64(int nodeID)
        {
            return GetProperty(nodeID);
        }

        public int GetValue32(int nodeID)
        {
            long value = GetProperty(nodeID);
            // Narrowing drops high bits: a stored 4294967301 (2^32 + 5) reads back as 5.
            return (int)value;
        }

        public short GetValue16(int nodeID)
        {
            long value = GetProperty(nodeID);
            return (short)value;
        }

        public sbyte GetValue8(int nodeID)
        {
            long value = GetProperty(nodeID);
            return (sbyte)value;
        }

        public bool GetValueBool(int nodeID)
        {
            long value = GetProperty(nodeID);
            return value != 0;
        }

        public long GetOldValue64(int nodeID)
        {
            long value = GetOldProperty(nodeID);
            return value;
        }

        public int GetOldValue32(int nodeID)
        {
            long value = GetOldProperty(nodeID);
            return (int)value;
        }

        public short GetOldValue16(int nodeID)
        {
            long value = GetOldProperty(nodeID);
            return (short)value;
        }

        public sbyte GetOldValue8(int nodeID)
        {
            long value = GetOldProperty(nodeID);
            return (sbyte)value;
        }

        public bool GetOldValueBool(int nodeID)
        {
            long value = GetOldProperty(nodeID);
            return value != 0;
        }

        public void GetAllValue64(int nodeID, out long newValue, out long oldValue)
        {
            GetAllProperty(nodeID, out newValue, out oldValue);
        }

        public int GetEntityNode(int childIndex)
        {
            // Entity slots are the children of the fixed node id 2, indexed by slot number.
            return GetChildNodeId(2, childIndex);
        }

        public int GetChildLeaf(int parentId, int childIndex)
        {
            return GetChildNodeId(parentId, childIndex);
        }

        public int GetChildBranch(int parentId, int childIndex)
        {
            return GetChildNodeId(parentId, childIndex);
        }

        public int GetServerDBBranch(string branchName)
        {
            return GetNodeBranch(branchName);
        }

        public int GetLeaf(int parentID, string leafName)
        {
            // The first character is dropped before lookup, so "ABC" looks up "BC". Names shorter
            // than two characters return 0, the null id.
            if (leafName.Length < 2)
                return 0;

            string name = leafName.Substring(1);
            return FindLeaf(parentID, name);
        }

        public int FindLeaf(int parentID, string leafName)
        {
            int nameIndex = GetNameIndex(leafName);
            return GetChildByName(parentID, nameIndex);
        }

        public int GetBranch(int parentID, string branchName)
        {
            int nameIndex = GetNameIndex(branchName);
            return GetChildByName(parentID, nameIndex);
        }

        /// <summary>
        /// Walks a colon-separated path from ServerNodeID, resolving each segment with GetNameIndex
        /// and GetChildByName. Example: "INVENTORY:BAG" looks up INVENTORY under id 1, then BAG
        /// under that result. The last segment has no trailing colon, so it is handled after the
        /// loop.
        /// </summary>
        public int GetNodeBranch(string name)
        {
            int nodeId = ServerNodeID;
            int nameIndex = -1;
            int start = 0;
            int length = 0;

            for (; start + length < name.Length; length++)
            {
                if (name[start + length] == ':')
                {
                    nameIndex = GetNameIndex(name.Substring(start, length));
                    nodeId = GetChildByName(nodeId, nameIndex);
                    start += length + 1;
                    length = 0;
                }
            }

            nameIndex = GetNameIndex(name.Substring(start, length));
            nodeId = GetChildByName(nodeId, nameIndex);
            return nodeId;
        }

        public void SavePos2D(byte slot, int x, int y)
        {
            int entityNode = GetEntityNode(slot);
            // CheckBranchNode checks only the id range, so a valid id is all this guard ensures.
            if (!CheckBranchNode(entityNode))
                return;

            // Child 0 receives x and child 1 receives y, each widened to long.
            int leaf = GetChildNodeId(entityNode, 0);
            SetValue64(leaf, x);
            leaf = GetChildNodeId(entityNode, 1);
            SetValue64(leaf, y);
        }

        public void SavePos3D(byte slot, int x, int y, int z)
        {
            int entityNode = GetEntityNode(slot);
            if (!CheckBranchNode(entityNode))
                return;

            int leaf = GetChildNodeId(entityNode, 0);
            SetValue64(leaf, x);
            leaf = GetChildNodeId(entityNode, 1);
            SetValue64(leaf, y);
            leaf = GetChildNodeId(entityNode, 2);
            SetValue64(leaf, z);
        }

        public bool SaveOneEntityProperty(byte slot, ushort pIndex, long value)
        {
            int entityNode = GetEntityNode(slot);
            if (!CheckBranchNode(entityNode))
                return false;

            // pIndex is a child position under the entity branch, not a name, and the resulting
            // leaf id is not range-checked here.
            int leaf = GetChildNodeId(entityNode, pIndex);
            SetProperty(leaf, value);
            return true;
        }

        public void SetPropCheckGC(int nodeID, uint gc, long value)
        {
            SetPropertyCheckGC(nodeID, gc, value);
        }

        public long GetValue64ByName(int parentID, string name)
        {
            int leaf = GetLeaf(parentID, name);
            return GetProperty(leaf);
        }

        public long GetValue64ByChildIndex(int parentID, ushort ChildIndex)
        {
            int leaf = GetChildNodeId(parentID, ChildIndex);
            return GetProperty(leaf);
        }

        public void SetInitPacketReceived()
        {
        }

        public void ClearBranch(int nodeId, bool ClearObserver = false)
        {
            ClearNode(nodeId, ClearObserver);
        }

        /// <summary>
        /// AddLeafObserver and AddBranchObserver behave the same way: both append to the single
        /// list for nodeID. Adding the same observer twice makes it receive two Update calls per
        /// flush, and RemoveObserver removes one occurrence per call.
        /// </summary>
        public void AddLeafObserver(int nodeID, IPropertyObserver observer)
        {
            if (observer == null)
                return;

            // Ids outside 1 to MaxNodeCount - 1 are ignored. This also covers the time before
            // BuildClientDb and after Clear, when MaxNodeCount is 0.
            if (nodeID < 1 || nodeID >= MaxNodeCount)
                return;

            List<IPropertyObserver> observers = mDbObservers[nodeID];
            if (observers == null)
            {
                observers = new List<IPropertyObserver>();
                mDbObservers[nodeID] = observers;
            }
            observers.Add(observer);
        }

        public void AddBranchObserver(int nodeID, IPropertyObserver observer)
        {
            if (observer == null)
                return;

            if (nodeID < 1 || nodeID >= MaxNodeCount)
                return;

            List<IPropertyObserver> observers = mDbObservers[nodeID];
            if (observers == null)
            {
                observers = new List<IPropertyObserver>();
                mDbObservers[nodeID] = observers;
            }
            observers.Add(observer);
        }

        public void RemoveObserver(int nodeID, IPropertyObserver observer)
        {
            if (observer == null)
                return;

            if (nodeID < 1 || nodeID >= MaxNodeCount)
                return;

            List<IPropertyObserver> observers = mDbObservers[nodeID];
            if (observers == null)
                return;

            observers.Remove(observer);
        }

        public void FlushObserversCalls()
        {
            if (mActiveObserver == null)
                return;

            // For each queued id, Update(nodeID) is called on every observer registered for it, in
            // registration order; ids without a list are skipped.
            for (int i = 0; i < mActiveObserver.size; i++)
            {
                int nodeID = mActiveObserver[i];
                // This is break, not continue: the first out-of-range id ends the pass, and the
                // Clear below still empties the whole queue.
                if (nodeID < 1 || nodeID >= MaxNodeCount)
                    break;

                List<IPropertyObserver> observers = mDbObservers[nodeID];
                if (observers == null)
                    continue;

                for (int j = 0; j < observers.Count; j++)
                {
                    observers[j].Update(nodeID);
                }
            }
            mActiveObserver.Clear();
        }

        /// <summary>
        /// Both checks test only the id range 1 to MaxNodeCount - 1; neither looks at what kind of
        /// node the id holds.
        /// </summary>
        public static bool CheckLeafNode(int nodeID)
        {
            if (nodeID < 1 || nodeID >= MaxNodeCount)
                return false;

            return true;
        }

        public static bool CheckBranchNode(int nodeID)
        {
            if (nodeID < 1 || nodeID >= MaxNodeCount)
                return false;

            return true;
        }
    }
}
