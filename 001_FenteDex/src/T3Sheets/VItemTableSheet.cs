/*
 * Reads the virtual-item table from a stream, registers itself with the VItemManager singleton in
 * its build step, and gives bounds-checked access to the records.
 */
using System.Collections.Generic;
using ZenraLix;
using Common;

namespace T3Sheets
{
    public class VItemTableSheet : EntitySheet
    {
        private DfnVItemTable m2VitemTable = new DfnVItemTable();

        public VItemTableSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2VitemTable.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        protected override bool BuildSheet()
        {
            FenteDex.Singleton<VItemManager>.GetInstance().RegisterSheet(this);
            return true;
        }
        public int GetVItemCount()
        {
            if (m2VitemTable.List == null)
            {
                return 0;
            }
            return m2VitemTable.List.Length;
        }

        /// <summary>
        /// A missing list counts as zero records, so every index then returns null; otherwise index
        /// must be below the record count.
        /// </summary>
        public DfnVItemRecord GetVItemRecord(int index)
        {
            int cnt = GetVItemCount();
            if (cnt <= index)
            {
                return null;
            }
            return m2VitemTable.List[index];
        }
    }
}
