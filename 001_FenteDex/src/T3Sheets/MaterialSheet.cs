/*
 * A material ("material" sheet): its name, mesh, colour, type and effect.
 */
using ZenraLix;

namespace T3Sheets
{
    public class MaterialSheet : EntitySheet
    {
        private DfnMaterial m2Material = new DfnMaterial();

        public MaterialSheet()
        {
        }

        public override bool Serial(ref MemStream memStream)
        {
            m2Material.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Material;
            return true;
        }
    }
}
