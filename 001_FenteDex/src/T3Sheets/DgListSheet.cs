/*
 * A thin wrapper over one dungeon-list record (DfnDGList). Serial fills m2Dglist and calls
 * AfterSerial, and each getter returns a field of that record unchanged. It does not set
 * mSheetType itself and derives no data of its own.
 */
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class DgListSheet : EntitySheet
    {
        private DfnDGList m2Dglist = new DfnDGList();
        public DgListSheet()
        {
        }
        public override bool Serial(ref MemStream memStream)
        {
            m2Dglist.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        public string ListName
        {
            get
            {
                return m2Dglist.ListName;
            }
        }
        public string LevelDesc
        {
            get
            {
                return m2Dglist.LevelDesc;
            }
        }
        /// <summary>
        /// Returns the record's array itself, so changes made by a caller reach the record.
        /// </summary>
        public string[] DungeonList
        {
            get
            {
                return m2Dglist.DungeonList;
            }
        }
        public string ListDesc
        {
            get
            {
                return m2Dglist.ListDesc;
            }
        }
    }
}
