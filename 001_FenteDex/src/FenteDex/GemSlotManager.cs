/*
 * Mirrors the server's gem slot data under the "GEMSLOT" database branch as a fixed table of 52
 * slot objects, and turns each change to a slot into a client event. GemSlotManager.Load creates
 * one GemSlot for each child branch from "GEMSLOTLIST0" to "GEMSLOTLIST51". Each GemSlot registers
 * an observer on its branch and keeps the leaf handles it reads through. The getters read the
 * database on every call, so they return current values. Clear wipes the server branch and resets
 * the initialized flag so the next Load rebuilds the table.
 */
using System.Text;
using Common;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// One gem slot bound to a single database branch; it stores only leaf handles and never the
    /// values themselves.
    /// </summary>
    class GemSlot
    {
        int mGemSlotTypeLeaf;
        int mGemSlotIndexLeaf;
        int mGemSlotEnableLeaf;
        int mGemSlotSheetIDLeaf;
        CommonObserver mGemObserver = new CommonObserver();

        /// <summary>
        /// Must run before any getter, since the leaf fields stay 0 until then. The observer is
        /// registered first and its callback attached right after, so later changes on this branch
        /// reach OnUpdateChanges.
        /// </summary>
        public void Build(byte index, int branch)
        {
            DBRoot.GetInstance().AddBranchObserver(branch, mGemObserver);
            mGemObserver.OnUpdateChanges = OnUpdateChanges;
            mGemSlotTypeLeaf = DBRoot.GetInstance().FindLeaf(branch, "TYPE");
            mGemSlotIndexLeaf = DBRoot.GetInstance().FindLeaf(branch, "INDEX");
            mGemSlotEnableLeaf = DBRoot.GetInstance().FindLeaf(branch, "ENABLE");
            mGemSlotSheetIDLeaf = DBRoot.GetInstance().FindLeaf(branch, "SHEET");
        }

        public TGemSlotType GetGemSlotType()
        {
            // The TYPE leaf is read as an 8-bit value and cast to the enum.
            return (TGemSlotType)(DBRoot.GetInstance().GetValue8(mGemSlotTypeLeaf));
        }

        public byte GetIndex()
        {
            // The INDEX leaf is read as 64 bits and truncated to a byte, so only its low 8 bits
            // count.
            return (byte)DBRoot.GetInstance().GetValue64(mGemSlotIndexLeaf);
        }

        public bool GetEnable()
        {
            return DBRoot.GetInstance().GetValueBool(mGemSlotEnableLeaf);
        }

        public uint GetSheetID()
        {
            return (uint)DBRoot.GetInstance().GetValue64(mGemSlotSheetIDLeaf);
        }

        /// <summary>
        /// Called by the branch observer. It sends GEGemSlotChanged with four parameters in a fixed
        /// order: type, index, enable, sheet ID, each read fresh from the database. If the event
        /// manager returns no event, the change is dropped without notice.
        /// </summary>
        void OnUpdateChanges()
        {
            ClientEvent ce = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (ce != null)
            {
                ce.SetID(GameEventID.GEGemSlotChanged);
                ce.AddParameter(GetGemSlotType());
                ce.AddParameter(GetIndex());
                ce.AddParameter(GetEnable());
                ce.AddParameter(GetSheetID());
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ce);
            }
        }
    };

    /// <summary>
    /// Singleton that owns the slot table; Load must run before GetGemSlot can find anything.
    /// </summary>
    class GemSlotManager : Singleton<GemSlotManager>
    {
        public const uint MaxGemSlotCount = 52; //石槽类型数*__STAT_GEM_SLOT_INDEX__
        private bool mInitialized = false;
        StringBuilder mStrBuilder = new StringBuilder(32);
        /// <summary>
        /// Filled by Load at positions 0 to 51; every entry stays null until then.
        /// </summary>
        protected GemSlot[] mGemSlotArray = new GemSlot[MaxGemSlotCount];
        public GemSlotManager()
        {
        }

        public void Init()
        {
            Clear();
        }

        /// <summary>
        /// Clears the server-side GEMSLOT branch as well as local state, and resets mInitialized so
        /// that a later Load builds new GemSlot objects and observers.
        /// </summary>
        public void Clear()
        {
            ClearDailyDB();
            mGemSlotArray.Initialize();
            mInitialized = false;
        }

        //清除每日每日清宝石清掉数据
        private void ClearDailyDB()
        {
            int serverNode = DBRoot.GetInstance().GetServerDBBranch("GEMSLOT");
            // A missing branch simply means there is nothing to clear.
            if (!DBRoot.CheckBranchNode(serverNode))
            {
                return;
            }
            DBRoot.GetInstance().ClearBranch(serverNode, true);
        }

        public void Load()
        {
            // Repeated calls do nothing until Clear resets the flag.
            if (mInitialized)
                return;
            int serverNode = DBRoot.GetInstance().GetServerDBBranch("GEMSLOT");
            for (byte i = 0; i < MaxGemSlotCount; ++i)
            {
                // The shared builder is emptied before each name; for example, i = 7 gives
                // "GEMSLOTLIST7".
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("GEMSLOTLIST{0}", i);
                int child = DBRoot.GetInstance().GetBranch(serverNode, mStrBuilder.ToString());
                mGemSlotArray[i] = new GemSlot();
                mGemSlotArray[i].Build(i, child);
            }
            mInitialized = true;
        }

        /// <summary>
        /// Scans the table in order and returns the first slot whose type and index match and whose
        /// ENABLE leaf is true. A matching but disabled slot is skipped. Null comes back when
        /// nothing matches or Load has not run.
        /// </summary>
        public GemSlot GetGemSlot(TGemSlotType type, byte index)
        {
            for (uint i = 0; i < MaxGemSlotCount; ++i)
            {
                if (mGemSlotArray[i] != null)
                {
                    if (mGemSlotArray[i].GetGemSlotType() == type &&
                        mGemSlotArray[i].GetIndex() == index &&
                        mGemSlotArray[i].GetEnable())
                        return mGemSlotArray[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a gem type to its display text through static string keys; any type without a case
        /// gives an empty string.
        /// </summary>
        public string GetGemPropertyName(TGemType gemType)
        {
            switch (gemType)
            {
                case TGemType.PhysicalAttack:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyAttack");
                case TGemType.MagicAttack:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagAttack");
                case TGemType.PhysicalDefence:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyDef");
                case TGemType.MagicDefence:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagDef");
                case TGemType.PhysicalDodge:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyDog");
                case TGemType.MagicDodge:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagDog");
                case TGemType.PhysicalAccurate:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyAcr");
                case TGemType.MagicAccurate:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagAcr");
                case TGemType.HP:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("HP");
                case TGemType.MP:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("MP");
                default:
                    return string.Empty;
            }
        }
    };
}
