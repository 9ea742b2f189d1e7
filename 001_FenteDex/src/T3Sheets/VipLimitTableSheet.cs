/*
 * Reads the VIP limit table from a stream and exposes its entries through Table, which returns the
 * stored array itself.
 */
using ZenraLix;
using Common;

namespace T3Sheets
{
    public class VipLimitTableSheet : EntitySheet
    {
        private DfnVipLimitTable m2VipLimitTable = new DfnVipLimitTable();
        public VipLimitTableSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2VipLimitTable.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        public DfnVipLimit[] Table
        {
            get { return this.m2VipLimitTable.Table; }
        }
    }
}
