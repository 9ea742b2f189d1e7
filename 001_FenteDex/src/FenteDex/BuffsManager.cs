/*
 * Keeps a list of BuffInfo records in step with one DB branch. OnInit binds this observer to the
 * branch named dbName plus ":BONUS" and fills mBonus once, without calling OnBonusChanged. After
 * that, each Update from the DB rebuilds the whole list from the branch's children and passes it
 * to OnBonusChanged. Callers must not keep the list across updates and expect it to stay the same,
 * because it is refilled in place.
 */
using System.Collections.Generic;
using T3Sheets;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Buff list of a DB branch (e.g. MODIFIERS): its BONUS array holds per entry the effect sheet
    /// (SHEET) and the remaining time in milliseconds (DISABLED_TIME). Any change rebuilds mBonus
    /// and calls OnBonusChanged.
    /// </summary>
    public class BuffsManager : IPropertyObserver
    {
        public delegate void BonusChanged(List<BuffInfo> buffList);

        /// <summary>
        /// Receives mBonus itself, not a copy, each time the DB reports a change.
        /// </summary>
        public BonusChanged OnBonusChanged;
        public List<BuffInfo> mBonus = new List<BuffInfo>();

        /// <summary>
        /// Starts as the null branch, so Refresh yields an empty list until OnInit has run.
        /// </summary>
        private int mBonusBranch = DBRoot.NullBranch;

        public BuffsManager()
        {
        }

        public void OnInit(string dbName)
        {
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // On a repeated OnInit, the observer is taken off the old branch first, so changes
            // there no longer rebuild this list.
            if (DBRoot.CheckBranchNode(mBonusBranch))
            {
                db.RemoveObserver(mBonusBranch, this);
            }
            mBonusBranch = db.GetServerDBBranch(dbName + ":BONUS");
            db.AddBranchObserver(mBonusBranch, this);
            // Only fills the list; listeners hear of changes only through later Update calls.
            Refresh();
        }

        private void Refresh()
        {
            mBonus.Clear();
            // With no valid branch the list stays empty.
            if (!DBRoot.CheckBranchNode(mBonusBranch))
            {
                return;
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // Children are read by index until the first invalid one, so entries must be
            // contiguous: a gap at index 2 hides entries 3 and later.
            for (int i = 0; ; i++)
            {
                int entry = db.GetChildBranch(mBonusBranch, i);
                if (!DBRoot.CheckBranchNode(entry))
                {
                    break;
                }
                BuffInfo info = new BuffInfo();
                // Slot is the child index, so it stays in step with the DB order.
                info.Slot = i;
                info.SheetID = (uint)db.GetValue64(db.GetLeaf(entry, ":SHEET"));
                // DISABLED_TIME is in milliseconds; 2500 becomes 2.5 seconds.
                info.DisabledTime = db.GetValue32(db.GetLeaf(entry, ":DISABLED_TIME")) / 1000f;
                // Sheet 0 means an empty entry and skips the lookup. A missing brick sheet leaves
                // the icon and text fields as empty strings.
                BrickSheet brick = info.SheetID != 0 ? SheetManager.GetInstance().GetBrickSheet(info.SheetID) : null;
                if (brick != null)
                {
                    info.Atlas = brick.Atlas;
                    info.Icon = brick.Icon;
                    info.BuffName = brick.SkillName;
                    info.BuffExplain = brick.SkillExplain;
                }
                mBonus.Add(info);
            }
        }

        /// <summary>
        /// Any change under the branch rebuilds the whole list before the delegate is called.
        /// </summary>
        public override void Update(int node)
        {
            Refresh();
            if (OnBonusChanged != null)
            {
                OnBonusChanged(mBonus);
            }
        }
    }
}
