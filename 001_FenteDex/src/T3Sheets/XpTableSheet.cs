/*
 * Reads the experience table from a stream and exposes its Exp array directly, without copying or
 * checks.
 */
using ZenraLix;
using Common;

namespace T3Sheets
{
    public class XpTableSheet : EntitySheet
    {
        private DfnXpTable m2XpTable = new DfnXpTable();
        public XpTableSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2XpTable.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        public int[] Exp
        {
            get { return this.m2XpTable.Exp; }
        }
    }
}
