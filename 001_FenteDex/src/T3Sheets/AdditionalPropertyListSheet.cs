/*
 * Reads a `DfnAddPropList` from the stream. When built, it tags itself as `AddPropList` and hands
 * the whole list to the `AdditionalPropertySheetManager` singleton, which builds its map from it;
 * this sheet keeps no parsed state of its own.
 */
namespace T3Sheets
{
    public class AdditionalPropertyListSheet : EntitySheet
    {
        private DfnAddPropList m2AddPropList = new DfnAddPropList();

        public override bool Serial(ref ZenraLix.MemStream memStream)
        {
            m2AddPropList.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        protected override bool BuildSheet()
        {
            mSheetType = SheetType.AddPropList;
            
            FenteDex.Singleton<AdditionalPropertySheetManager>.GetInstance().BuildAddPropListMap(m2AddPropList);
            return true;
        }

    } //public class AdditionalPropertyListSheet : EntitySheet

} //namespace T3Sheets
