/*
 * Pairs a dungeon's static sheet data with per-player progress: best star score, clearance count
 * and a lock flag. The flag starts true and is read only when the sheet's NeedUnlock is set;
 * otherwise IsLocked always returns false.
 */
using ZenraLix;
using T3Sheets;

namespace FenteDex
{
    class DungeonDetail
    {
        public DungeonSheet StaticSheet;
        public int BestStar;
        public int ClearanceTimes;
        bool mLocked = true;

        public DungeonDetail(DungeonSheet sh)
        {
            StaticSheet = sh;
        }

        public bool IsLocked()
        {
            if (StaticSheet.NeedUnlock)
            {
                return mLocked;
            }
            return false;
        }

        public void SetLocked(bool v) { mLocked = v; }
        public int GetScoreStar() { return BestStar; }
        public string GetBackgroundPic() { return StaticSheet.BackgroundPic; }
    }
}
