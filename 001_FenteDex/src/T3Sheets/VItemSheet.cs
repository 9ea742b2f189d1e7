/*
 * Reads a virtual-item definition and wraps its main consume entry and any replacement consume
 * entries in VItemConsumeSheet objects. Serial fills the definition and runs the base AfterSerial
 * step. BuildSheet creates the wrappers, and the getters only read them afterwards.
 */
using ZenraLix;
using Common;

namespace T3Sheets
{
    public class VItemConsumeSheet
    {
        private TConsumeType _ConsumeType;
        private bool _NeedConfirm;
        private DfnConsume _Dfn;
        public VItemConsumeSheet()
        {
        }

        /// <summary>
        /// A null definition leaves the object as it was, so ConsumeType keeps its default and
        /// NeedConsume stays false. The confirm text becomes a boolean through
        /// SheetSerialCommon.StringToBoolean.
        /// </summary>
        public void Build(DfnConsume dfn)
        {
            if (dfn == null)
            {
                return;
            }
            _Dfn = dfn;
            _ConsumeType = (TConsumeType)_Dfn.ConsumeType;
            _NeedConfirm = SheetSerialCommon.StringToBoolean(_Dfn.Confirm);
        }

        public TConsumeType ConsumeType
        {
            get { return this._ConsumeType; }
        }
        /// <summary>
        /// Returns the flag parsed from the definition's Confirm field.
        /// </summary>
        public bool NeedConsume
        {
            get { return this._NeedConfirm; }

        }
    }
    public class VItemSheet : EntitySheet
    {
        private VItemConsumeSheet _MainConsume;
        private VItemConsumeSheet[] _ReplaceConsume;

        private DfnVItem m2Vitem = new DfnVItem();

        public VItemSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2Vitem.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        protected override bool BuildSheet()
        {
            if (m2Vitem.MainConsume != null)
            {
                _MainConsume = new VItemConsumeSheet();
                _MainConsume.Build(m2Vitem.MainConsume);
            }
            // A null or empty replacement array leaves _ReplaceConsume null, which
            // GetReplaceConsumeCount reports as 0.
            if ((m2Vitem.ReplaceConsume != null)
                && (m2Vitem.ReplaceConsume.Length > 0)
                )
            {
                _ReplaceConsume = new VItemConsumeSheet[m2Vitem.ReplaceConsume.Length];
                for (int i = 0; i < m2Vitem.ReplaceConsume.Length; ++i)
                {
                    _ReplaceConsume[i] = new VItemConsumeSheet();
                    _ReplaceConsume[i].Build(m2Vitem.ReplaceConsume[i]);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Null when the definition had no main consume entry.
        /// </summary>
        public VItemConsumeSheet GetmainConsume()
        {
            return _MainConsume;
        }
        public int GetReplaceConsumeCount()
        {
            if (_ReplaceConsume == null)
            {
                return 0;
            }
            return _ReplaceConsume.Length;
        }

        /// <summary>
        /// Returns null when index is at or past the count. With two replacements, index 1 is the
        /// last valid one and index 2 gives null.
        /// </summary>
        public VItemConsumeSheet GetReplaceConsume(int index)
        {
            int cnt = GetReplaceConsumeCount();
            if (index >= cnt)
            {
                return null;
            }
            return _ReplaceConsume[index];
        }
    }
}
