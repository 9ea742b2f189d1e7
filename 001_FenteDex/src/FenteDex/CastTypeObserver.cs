using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:ACT_TYPE; on a change it reports the cast type with the start and end ticks
    /// read from the ACT_TSTART and ACT_TEND leaves given to Init.
    /// </summary>
    public class CastTypeObserver : IPropertyObserver
    {
        public delegate void UpdatChanges(int castType, uint castBegin, uint castEnd);
        public UpdatChanges OnUpdateChanges;

        private int mBeginLeaf = DBRoot.NullLeaf;
        private int mEndLeaf = DBRoot.NullLeaf;

        public CastTypeObserver()
        {
        }

        public void Init(int beginLeaf, int endLeaf)
        {
            mBeginLeaf = beginLeaf;
            mEndLeaf = endLeaf;
        }

        public void Reset()
        {
            OnUpdateChanges = null;
            mBeginLeaf = DBRoot.NullLeaf;
            mEndLeaf = DBRoot.NullLeaf;
        }

        public override void Update(int node)
        {
            if (OnUpdateChanges == null)
            {
                return;
            }
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            int castType = dbRoot.GetValue32(node);
            uint castBegin = (uint)dbRoot.GetValue64(mBeginLeaf);
            uint castEnd = (uint)dbRoot.GetValue64(mEndLeaf);
            OnUpdateChanges(castType, castBegin, castEnd);
        }
    }
}
