/*
 * The node half of DBRoot: building the unmanaged node block from the DbBranch tree (AddNode),
 * raw access to node records by id (values, old values, change tick, children by index or by
 * name), clearing a subtree, queueing observers, and decoding one server delta entry.
 *
 * Layout built by AddNode: the children of a branch are allocated as one contiguous run right
 * after the branch's own run, child branches first, then leaves, each in schema order. A child
 * with a repeat count n becomes n nodes named name0 .. name(n-1), or "0" .. "(n-1)" when its name
 * is empty (the "-1" array element of the schema); a count of 0 gives one node with the plain
 * name. The root's children are numbered per bank in that order (MapNodeByBank).
 *
 * Delta entry (ReadAndMapDeltaUnsafe), all through BitMemStream.Serial(ref uint, nbits, true):
 * the first-level index in _FirstLevelIdBitsByBank[bank] bits, then, while the node is a branch
 * that is not atomic, the child index in BitsForCount(childCount) bits; at a leaf, the value
 * (LeafValueBits(type) bits, high part first when wider than 32 bits, signed types sign-extended);
 * at an atomic branch, the values of all its leaves in node order.
 */
using System;
using System.Collections.Generic;

namespace ZenraLix
{
    public partial class DBRoot
    {
        /// <summary>
        /// Node id of each first-level node, indexed by the unified index MapNodeByBank hands out.
        /// </summary>
        private List<int> _UnifiedIndexToNodeId = new List<int>();

        unsafe private DBNodeEx* GetNodePtr(int nodeID)
        {
            if (NodesPtr == IntPtr.Zero || nodeID < 1 || nodeID >= CurNodeCount)
            {
                return null;
            }
            DBNodeEx* nodesStart = (DBNodeEx*)NodesPtr.ToPointer();
            return (DBNodeEx*)((long)nodesStart + (long)nodeID * sizeof(DBNodeEx));
        }

        /// <summary>
        /// Smallest width from 1 up that numbers count entries, the same rule BuildBranch uses for
        /// the bank widths; 0 for an empty list.
        /// </summary>
        private static int BitsForCount(int count)
        {
            if (count <= 0)
            {
                return 0;
            }
            int numBits = 1;
            while (count > (1 << numBits))
            {
                ++numBits;
            }
            return numBits;
        }

        /// <summary>
        /// Width of a leaf value by its DbLeaf type code: 1-64 unsigned width, 65-128 signed width
        /// plus 64, 129 TEXT (a 32-bit string id); unknown types use 64 bits.
        /// </summary>
        private static int LeafValueBits(int type)
        {
            if (type >= 1 && type <= 64)
            {
                return type;
            }
            if (type >= 65 && type <= 128)
            {
                return type - 64;
            }
            if (type == 129)
            {
                return 32;
            }
            return 64;
        }

        private static string GetRepeatedName(string name, int count, int index)
        {
            if (count == 0)
            {
                return name;
            }
            return name + index.ToString();
        }

        unsafe private void InitNode(DBNodeEx* node, int parentId, string name, bool isLeaf, bool atomic, uint type)
        {
            node->mVerity = VerityNumber;
            node->mParentIndex = parentId;
            node->mFirstChildIndex = 0;
            node->mLeavesCount = 0;
            node->mLastChangeGC = 0;
            node->mProperty = 0;
            node->mOldProperty = 0;
            node->mName = GetNameIndex(name);
            node->mChildCount = 0;
            node->mType = (short)type;
            node->mIsLeaf = (byte)(isLeaf ? 1 : 0);
            node->mAtomic = (byte)(atomic ? 1 : 0);
        }

        /// <summary>
        /// Fills node (id nodeId, child of parentId) from branch, or from leaf when isBranch is
        /// false, then allocates and fills its children. level is 1 for the root; the root's
        /// children are the first-level nodes that get a bank numbering.
        /// </summary>
        unsafe private bool AddNode(DBNodeEx* parent, DBNodeEx* node, int parentId, int nodeId, ref DbBranch branch, DbLeaf leaf, bool isBranch, bool atomic, int level, string name)
        {
            if (node == null)
            {
                return false;
            }

            if (!isBranch)
            {
                InitNode(node, parentId, name, true, atomic, leaf != null ? leaf.mType : 0);
                return true;
            }

            bool isAtom = atomic || branch.mIsAtom;
            InitNode(node, parentId, name, false, isAtom, 0);
            if (level == 1)
            {
                // A database built again (after Clear) numbers its first-level nodes afresh.
                _CDBLastUnifiedIndex = 0;
                for (int i = 0; i < _CDBBankToUnifiedIndexMapping.Length; ++i)
                {
                    _CDBBankToUnifiedIndexMapping[i].Clear();
                }
                _UnifiedIndexToNodeId.Clear();
            }

            int branchNodes = 0;
            for (int i = 0; i < branch.mBranchChildren.Count; ++i)
            {
                int count = branch.mBranchChildren[i].mCount;
                branchNodes += (count == 0) ? 1 : count;
            }
            int leafNodes = 0;
            for (int i = 0; i < branch.mLeafChildren.Count; ++i)
            {
                int count = branch.mLeafChildren[i].mCount;
                leafNodes += (count == 0) ? 1 : count;
            }

            int total = branchNodes + leafNodes;
            if (total == 0)
            {
                return true;
            }

            DBNodeEx* children = CreateNewNodes(total);
            if (children == null)
            {
                UnityEngine.Debug.LogError("DBRoot.AddNode: node block full at " + name);
                return false;
            }
            int firstChildId = GetNodeId(children);
            node->mFirstChildIndex = firstChildId;
            node->mChildCount = (short)total;
            node->mLeavesCount = leafNodes;

            bool bSucceeded = true;
            int index = 0;
            for (int i = 0; i < branch.mBranchChildren.Count; ++i)
            {
                DbBranch child = branch.mBranchChildren[i];
                int count = (child.mCount == 0) ? 1 : child.mCount;
                for (int j = 0; j < count; ++j)
                {
                    int childId = firstChildId + index;
                    if (level == 1)
                    {
                        MapFirstLevelNode(child.mBank, child.mIsClientOnly, childId);
                    }
                    bSucceeded &= AddNode(node, GetNextNode(children, index), nodeId, childId, ref child, null, true, isAtom, level + 1,
                                          GetRepeatedName(child.mName, child.mCount, j));
                    ++index;
                }
            }

            for (int i = 0; i < branch.mLeafChildren.Count; ++i)
            {
                DbLeaf child = branch.mLeafChildren[i];
                int count = (child.mCount == 0) ? 1 : child.mCount;
                for (int j = 0; j < count; ++j)
                {
                    int childId = firstChildId + index;
                    if (level == 1)
                    {
                        MapFirstLevelNode(child.mBank, false, childId);
                    }
                    bSucceeded &= AddNode(node, GetNextNode(children, index), nodeId, childId, ref branch, child, false, isAtom, level + 1,
                                          GetRepeatedName(child.mName, child.mCount, j));
                    ++index;
                }
            }

            return bSucceeded;
        }

        private void MapFirstLevelNode(uint bank, bool clientOnly, int nodeId)
        {
            if (bank >= 4)
            {
                return;
            }
            int unifiedIndex = (int)_CDBLastUnifiedIndex;
            MapNodeByBank(bank, clientOnly, nodeId);
            while (_UnifiedIndexToNodeId.Count <= unifiedIndex)
            {
                _UnifiedIndexToNodeId.Add(0);
            }
            _UnifiedIndexToNodeId[unifiedIndex] = nodeId;
        }

        /// <summary>
        /// Id of the childIndex-th child of a branch, or 0 when the parent is not a branch or the
        /// index is out of range.
        /// </summary>
        unsafe public int GetChildNodeId(int parentId, int childIndex)
        {
            DBNodeEx* parent = GetNodePtr(parentId);
            if (parent == null || parent->mIsLeaf != 0)
            {
                return 0;
            }
            if (childIndex < 0 || childIndex >= parent->mChildCount)
            {
                return 0;
            }
            return parent->mFirstChildIndex + childIndex;
        }

        /// <summary>
        /// Id of the direct child of parentId whose interned name is nameIndex, or 0.
        /// </summary>
        unsafe public int GetChildByName(int parentId, int nameIndex)
        {
            DBNodeEx* parent = GetNodePtr(parentId);
            if (parent == null || parent->mIsLeaf != 0)
            {
                return 0;
            }
            int first = parent->mFirstChildIndex;
            int count = parent->mChildCount;
            for (int i = 0; i < count; ++i)
            {
                DBNodeEx* child = GetNodePtr(first + i);
                if (child != null && child->mName == nameIndex)
                {
                    return first + i;
                }
            }
            return 0;
        }

        unsafe public long GetProperty(int nodeID)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                return 0;
            }
            return node->mProperty;
        }

        unsafe public void SetOldProperty(int nodeID, long value)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                return;
            }
            node->mOldProperty = value;
        }

        unsafe public long GetOldProperty(int nodeID)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                return 0;
            }
            return node->mOldProperty;
        }

        unsafe public void GetAllProperty(int nodeID, out long newValue, out long oldValue)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                newValue = 0;
                oldValue = 0;
                return;
            }
            newValue = node->mProperty;
            oldValue = node->mOldProperty;
        }

        /// <summary>
        /// Keeps the previous value as the old value, stores the new one and queues the observers
        /// of the node and of every branch above it for the next FlushObserversCalls.
        /// </summary>
        unsafe public void SetProperty(int nodeID, long value)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                return;
            }
            node->mOldProperty = node->mProperty;
            node->mProperty = value;
            QueueObservers(nodeID);
        }

        /// <summary>
        /// Writes the value only when gc is not older than the tick of the last change, so a late
        /// update cannot overwrite a newer one.
        /// </summary>
        unsafe public void SetPropertyCheckGC(int nodeID, uint gc, long value)
        {
            DBNodeEx* node = GetNodePtr(nodeID);
            if (node == null)
            {
                return;
            }
            if (gc < node->mLastChangeGC)
            {
                return;
            }
            node->mLastChangeGC = gc;
            SetProperty(nodeID, value);
        }

        unsafe private void QueueObservers(int nodeID)
        {
            if (mDbObservers == null || mActiveObserver == null)
            {
                return;
            }
            int id = nodeID;
            while (id >= 1 && id < MaxNodeCount)
            {
                if (mDbObservers[id] != null && mDbObservers[id].Count > 0)
                {
                    bool queued = false;
                    for (int i = 0; i < mActiveObserver.size; i++)
                    {
                        if (mActiveObserver[i] == id)
                        {
                            queued = true;
                            break;
                        }
                    }
                    if (!queued)
                    {
                        mActiveObserver.Add(id);
                    }
                }
                DBNodeEx* node = GetNodePtr(id);
                if (node == null)
                {
                    break;
                }
                id = node->mParentIndex;
            }
        }

        /// <summary>
        /// Zeroes the values and change ticks of nodeId and everything below it; with
        /// clearObserver the observer lists of those nodes are dropped too. Observers are not
        /// notified.
        /// </summary>
        unsafe public void ClearNode(int nodeId, bool clearObserver)
        {
            DBNodeEx* node = GetNodePtr(nodeId);
            if (node == null)
            {
                return;
            }
            node->mProperty = 0;
            node->mOldProperty = 0;
            node->mLastChangeGC = 0;
            if (clearObserver && mDbObservers != null)
            {
                mDbObservers[nodeId] = null;
            }
            if (node->mIsLeaf != 0)
            {
                return;
            }
            int first = node->mFirstChildIndex;
            int count = node->mChildCount;
            for (int i = 0; i < count; ++i)
            {
                ClearNode(first + i, clearObserver);
            }
        }

        private long ReadLeafValue(ref BitMemStream s, int type)
        {
            int bits = LeafValueBits(type);
            ulong value = 0;
            if (bits > 32)
            {
                uint high = 0;
                uint low = 0;
                s.Serial(ref high, bits - 32, true);
                s.Serial(ref low, 32, true);
                value = ((ulong)high << 32) | low;
            }
            else
            {
                uint low = 0;
                s.Serial(ref low, bits, true);
                value = low;
            }

            if (type >= 65 && type <= 128 && bits < 64)
            {
                ulong signBit = 1UL << (bits - 1);
                if ((value & signBit) != 0)
                {
                    value |= ~((signBit << 1) - 1);
                }
            }
            return (long)value;
        }

        unsafe private void ReadAtomicBranch(uint gc, ref BitMemStream s, int branchId)
        {
            DBNodeEx* node = GetNodePtr(branchId);
            if (node == null)
            {
                return;
            }
            int first = node->mFirstChildIndex;
            int count = node->mChildCount;
            for (int i = 0; i < count; ++i)
            {
                int childId = first + i;
                DBNodeEx* child = GetNodePtr(childId);
                if (child == null)
                {
                    continue;
                }
                if (child->mIsLeaf != 0)
                {
                    long value = ReadLeafValue(ref s, child->mType);
                    SetPropertyCheckGC(childId, gc, value);
                }
                else
                {
                    ReadAtomicBranch(gc, ref s, childId);
                }
            }
        }

        /// <summary>
        /// Reads one delta entry (see the file header) and stores its value(s) with the tick gc.
        /// </summary>
        unsafe private void ReadAndMapDeltaUnsafe(uint gc, ref BitMemStream s, TDBBank bank)
        {
            int bankId = (int)bank;
            if (bankId < 0 || bankId >= _FirstLevelIdBitsByBank.Length)
            {
                return;
            }

            uint bankIndex = 0;
            int bits = _FirstLevelIdBitsByBank[bankId];
            if (bits > 0)
            {
                s.Serial(ref bankIndex, bits, true);
            }

            BetterList<uint> mapping = _CDBBankToUnifiedIndexMapping[bankId];
            if (bankIndex >= (uint)mapping.size)
            {
                return;
            }
            int unifiedIndex = (int)mapping[(int)bankIndex];
            if (unifiedIndex < 0 || unifiedIndex >= _UnifiedIndexToNodeId.Count)
            {
                return;
            }

            int nodeId = _UnifiedIndexToNodeId[unifiedIndex];
            DBNodeEx* node = GetNodePtr(nodeId);
            while (node != null && node->mIsLeaf == 0)
            {
                if (node->mAtomic != 0)
                {
                    ReadAtomicBranch(gc, ref s, nodeId);
                    return;
                }
                uint childIndex = 0;
                int childBits = BitsForCount(node->mChildCount);
                if (childBits > 0)
                {
                    s.Serial(ref childIndex, childBits, true);
                }
                nodeId = GetChildNodeId(nodeId, (int)childIndex);
                node = GetNodePtr(nodeId);
            }

            if (node == null)
            {
                return;
            }

            long value = ReadLeafValue(ref s, node->mType);
            SetPropertyCheckGC(nodeId, gc, value);
        }
    }
}
