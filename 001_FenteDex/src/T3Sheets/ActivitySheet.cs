/*
 * Wraps one activity record. `Serial` reads a `DfnActivity` from the memory stream and then calls
 * `AfterSerial`, and `BuildSheet` tags the sheet as `SheetType.Activity`. The getters only read
 * fields of that record. They split start and end times into hour and minute, and turn the
 * activity key into an item sheet through `SheetManager`.
 */
namespace T3Sheets
{
    public class ActivitySheet : EntitySheet
    {
        private DfnActivity m2Activity = new DfnActivity();

        public override bool Serial(ref ZenraLix.MemStream memStream)
        {
            m2Activity.Serial(ref memStream);
            AfterSerial();
            return true;
        }
    
        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Activity;

            return true;
        }

        public string GetActivityName()
        {
            return m2Activity.Name;
        }

        public string GetDesStr()
        {
            return m2Activity.Description;
        }

        public int GetEnergyNeeed()
        {
            return m2Activity.Energy;
        }

        public string GetAtlas()
        {
            return m2Activity.Atlas;
        }

        public string GetIcon()
        {
            return m2Activity.Icon;
        }

        public string GetRewards()
        {
            return m2Activity.Rewards;
        }

        public int GetMaxTimes()
        {
            // The maximum count comes from the nested `Record.Times`, not from a top-level field.
            return m2Activity.Record.Times;
        }

        public int GetOpenLevel()
        {
            return m2Activity.OpenLevel;
        }

        /// <summary>
        /// Start and end are read as separate hour and minute parts. For example, an activity from
        /// 12:30 to 14:00 gives 12, 30, 14 and 0.
        /// </summary>
        public int GetStartHour()
        {
            return m2Activity.StartTime.Hour;
        }

        public int GetStartMinute()
        {
            return m2Activity.StartTime.Minute;
        }

        public int GetEndHour()
        {
            return m2Activity.EndTime.Hour;
        }

        public int GetEndMinute()
        {
            return m2Activity.EndTime.Minute;
        }
        
        public ItemSheet GetKeySheet()
        {
            // Only the key id is stored. The item sheet is looked up through `SheetManager` on
            // every call and is not cached here.
            return SheetManager.GetInstance().GetItemSheet(m2Activity.Key);
        }
    }

}
