/*
 * Holds small value records for entity updates: TNewEntityInfo carries a data-set index and an
 * alias, and Change carries a sheet, short id, property and game cycle.
 */
namespace ZenraLix
{
    public struct TNewEntityInfo
    {
        public uint DataSetIndex; //eIndexMax(0xFFFFF,因为和顶级参数TIndex位数一样)
        public uint Alias;
        public void reset() { DataSetIndex = 0xFFFFF; Alias = 0; }
    }

    public struct Change
    {
        public uint SheetId;
        public byte ShortId;
        public byte Property;
        public uint GameCycle;

        public TPositionInfo PositionInfo;
        public TNewEntityInfo NewEntityInfo;

        /// <summary>
        /// The Reset overloads set only the four scalar fields, so PositionInfo and NewEntityInfo
        /// keep their previous contents. The parameterless Reset sets Property to 255.
        /// </summary>
        public void Reset()
        {
            SheetId = 0;
            ShortId = 0;
            Property = 255;
            GameCycle = 0;
        }
        public void Reset(byte id, byte prop, uint gc)
        {
            SheetId = 0;
            ShortId = id;
            Property = prop;
            GameCycle = gc;
        }
        public void Reset(uint sheet, byte id, byte prop, uint gc)
        {
            SheetId = sheet;
            ShortId = id;
            Property = prop;
            GameCycle = gc;
        }
    }
}
