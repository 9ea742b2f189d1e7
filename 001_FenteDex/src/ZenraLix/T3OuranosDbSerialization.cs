/*
 * Describes the data tree as it is loaded from a bit stream. DbBranch holds named child branches
 * and leaves, each with a bank and a repeat count, and leaves also carry a type code. Serialize
 * reads or writes the same field order through BitMemStream.Serial, and the static isInput flag
 * decides whether child objects are created while reading. CountLeaves and CountBranchs expand
 * repeat counts to total how many leaf and branch nodes the tree needs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace ZenraLix
{
    [System.Serializable]
    public class DbLeaf
    {
        public int mCount;
        public uint mType;
        public string mName = "-1";
        public uint mBank = 4;

        public DbLeaf(string name)
        {
            mName = name;
        }

        public DbLeaf()
        {
        }

        /// <summary>
        /// Encodes the type text as a number. "I" or "U" followed by a width from 1 to 64 gives
        /// that width, "S" with a width gives width + 64, and "TEXT" gives 129; anything else, or a
        /// width out of range, gives 0. Example: "U32" gives 32 and "S16" gives 80. A non-numeric
        /// width makes Convert.ToUInt32 throw, and an empty string fails at type[0].
        /// </summary>
        public void Init(string type)
        {
            if (type[0] == 'I' || type[0] == 'U')
            {
                uint val;
                string typeCopy = type.Substring(1);
                val = System.Convert.ToUInt32(typeCopy);
                if (val >= 1 && val <= 64)
                {
                    mType = val;
                }
                else
                {
                    mType = 0;
                }

            }
            else if (type[0] == 'S')
            {
                uint val;
                string typeCopy = type.Substring(1);
                val = System.Convert.ToUInt32(typeCopy);
                if (val >= 1 && val <= 64)
                {
                    mType = val + 64;
                }
                else
                {
                    mType = 0;
                }
            }
            else
            {
                int result = type.CompareTo("TEXT");
                if (result == 0)
                {
                    mType = 129;
                }
                else
                {
                    mType = 0;
                }
            }
        }

        public void Serialize(ref BitMemStream stream)
        {
            // The field order of name, bank, count and type must match the writer. A name read as
            // "-1" becomes empty, which is how GetNodeCount's "-1" segments find it.
            stream.Serial(ref mName);
            if (mName.Equals("-1"))
                mName = string.Empty;

            stream.Serial(ref mBank);
            stream.Serial(ref mCount);
            stream.Serial(ref mType);
        }
    }

    [System.Serializable]
    public class DbBranch
    {
        public bool mIsAtom = false;
        public bool mIsClientOnly = false;
        public int mCount;
        public int mLeafsCount;
        public int mBranchsCount;
        public string mName = "-1";
        public uint mBank = 4;

        /// <summary>
        /// Indexed by bank number; the default mBank of 4 maps to "INVALID", a bank that
        /// MapNodeByBank skips.
        /// </summary>
        public static string[] DBBankNames = new string[]
		{
			"PLR",
			"GUILD",
			"OUTPOST",
			"<NB>",
			"INVALID"
		};

        //构建网络buffer时是否已经创建了所有对象在预先读取时是否
        public static bool isInput = false;

        public List<DbBranch> mBranchChildren = new List<DbBranch>();
        public List<DbLeaf> mLeafChildren = new List<DbLeaf>();

        public DbBranch(string name)
        {
            mName = name;
        }

        public DbBranch() { }

        /// <summary>
        /// Also resets the static isInput for every branch; child objects are only unlinked from
        /// the lists, not cleared themselves.
        /// </summary>
        public void Clear()
        {
            isInput = false;
            mName = "-1";
            mBank = 4;
            mIsAtom = false;
            mIsClientOnly = false;
            mCount = 0;
            mLeafsCount = 0;
            mBranchsCount = 0;
            mBranchChildren.Clear();

            mLeafChildren.Clear();
        }

        /// <summary>
        /// A leaf with mCount 0 counts once, otherwise mCount times; a child branch adds its own
        /// leaf total once, or mCount times. Example: leaves with mCount 0 and 3, plus a child
        /// branch with mCount 2 holding 4 leaves, give 1 + 3 + 2 × 4 = 12. The result is also
        /// stored in mLeafsCount, including each child's.
        /// </summary>
        public int CountLeaves()
        {
            mLeafsCount = 0;

            for (int i = 0; i < mLeafChildren.Count; ++i)
            {
                if (mLeafChildren[i].mCount == 0)
                {
                    mLeafsCount++;
                }
                else
                {
                    mLeafsCount += mLeafChildren[i].mCount;
                }
            }

            for (int i = 0; i < mBranchChildren.Count; ++i)
            {
                DbBranch child = mBranchChildren[i];
                if (child.mCount == 0)
                {
                    mLeafsCount += child.CountLeaves();
                }
                else
                {
                    for (int j = 0; j < child.mCount; ++j)
                    {
                        mLeafsCount += child.CountLeaves();
                    }
                }
            }

            return mLeafsCount;
        }

        /// <summary>
        /// Each child branch counts itself once, or mCount times, plus its own sub-branches for
        /// each copy. Example: a child with mCount 2 whose subtree holds 1 branch adds 2 + 2 × 1 =
        /// 4.
        /// </summary>
        public int CountBranchs()
        {
            mBranchsCount = 0;
            for (int i = 0; i < mBranchChildren.Count; ++i)
            {
                DbBranch child = mBranchChildren[i];
                if (child.mCount == 0)
                {
                    mBranchsCount++;
                    mBranchsCount += child.CountBranchs();
                }
                else
                {
                    mBranchsCount += child.mCount;
                    for (int j = 0; j < child.mCount; j++)
                    {
                        mBranchsCount += child.CountBranchs();
                    }
                }
            }

            return mBranchsCount;
        }

        public void SerializeBase(ref BitMemStream stream)
        {
            stream.Serial(ref mName);
            if (mName.Equals("-1"))
                mName = string.Empty;
            stream.Serial(ref mIsAtom);
            stream.Serial(ref mBank);
            stream.Serial(ref mIsClientOnly);
            stream.Serial(ref mCount);
            stream.Serial(ref mLeafsCount);
        }

        /// <summary>
        /// Writes or reads the base fields, branch count, branches, leaf count and then leaves, in
        /// that order. When isInput is true, an empty child is added before each Serialize call so
        /// there is an object to read into. isInput is static, so it must be set before reading and
        /// it affects every branch.
        /// </summary>
        public void Serialize(ref BitMemStream stream)
        {
            SerializeBase(ref stream);

            int arraySize = mBranchChildren.Count;

            if (mBranchChildren.Count > 1000)
            {
                Debug.LogError("mBranchChildren.Count > 1000");
                return;
            }

            stream.Serial(ref arraySize);

            for (int i = 0; i < arraySize; ++i)
            {
                if (isInput == true)
                {
                    DbBranch b = new DbBranch();
                    mBranchChildren.Add(b);
                }
                mBranchChildren[i].Serialize(ref stream);
            }

            arraySize = mLeafChildren.Count;

            if (mLeafChildren.Count > 1000)
            {
                Debug.LogError("mLeafChildren.Count > 1000");
                return;
            }

            stream.Serial(ref arraySize);

            for (int i = 0; i < arraySize; ++i)
            {
                if (isInput == true)
                {
                    DbLeaf l = new DbLeaf();
                    mLeafChildren.Add(l);
                }
                mLeafChildren[i].Serialize(ref stream);
            }
        }
    }
}
