/*
 * Listens to the server DB's TARGET branch through DBRoot. Init must run before any notification
 * can arrive and may be called again, since it first unsubscribes from a branch it already holds.
 * Reset unsubscribes and drops the handlers.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches the TARGET branch (the server's view of the user's current target) and raises
    /// OnTargetChanged on any change below it.
    /// </summary>
    public class UserTargetObserver : IPropertyObserver
    {
        public delegate void TargetChanged();
        public event TargetChanged OnTargetChanged;

        private int mTargetBranch = DBRoot.NullBranch;

        public UserTargetObserver()
        {
        }

        /// <summary>
        /// Removing the old subscription first keeps repeated Init calls from registering this
        /// observer twice.
        /// </summary>
        public void Init()
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            if (DBRoot.CheckBranchNode(mTargetBranch))
            {
                dbRoot.RemoveObserver(mTargetBranch, this);
            }
            mTargetBranch = dbRoot.GetServerDBBranch("TARGET");
            dbRoot.AddBranchObserver(mTargetBranch, this);
        }

        public void Reset()
        {
            if (DBRoot.CheckBranchNode(mTargetBranch))
            {
                RSingleton<DBRoot>.GetInstance().RemoveObserver(mTargetBranch, this);
            }
            mTargetBranch = DBRoot.NullBranch;
            // Inside the class, setting the event to null removes every subscriber at once.
            OnTargetChanged = null;
        }

        public int GetTargetBranch()
        {
            return mTargetBranch;
        }

        /// <summary>
        /// The changed node is not passed on, so handlers read what they need from the branch
        /// returned by GetTargetBranch.
        /// </summary>
        public override void Update(int node)
        {
            if (OnTargetChanged != null)
            {
                OnTargetChanged();
            }
        }
    }
}
