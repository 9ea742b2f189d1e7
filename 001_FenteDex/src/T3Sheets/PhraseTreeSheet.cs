/*
 * A class's skill tree ("phrase_tree" sheet), one per role (feiyu, wuling, wusheng, xianyi).
 */
using ZenraLix;

namespace T3Sheets
{
    public class PhraseTreeSheet : EntitySheet
    {
        private DfnPhraseTree m2PhraseTree = new DfnPhraseTree();

        public PhraseTreeSheet()
        {
        }

        public override bool Serial(ref MemStream memStream)
        {
            m2PhraseTree.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Phrasetree;
            return true;
        }
    }
}
