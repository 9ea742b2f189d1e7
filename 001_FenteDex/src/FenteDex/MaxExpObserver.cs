/*
 * Property observer that, on a change, reads the node as a 64-bit value cast to uint. It also
 * looks up the LEVEL leaf of the USER server branch, so the current level is passed along with it.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:MAX_EXP and reports the new maximum with the current USER:LEVEL.
    /// </summary>
    public class MaxExpObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(uint maxExp, byte level);
        public UpdateChanges OnUpdateChanges;

        public MaxExpObserver()
        {
        }

        public void Reset()
        {
            OnUpdateChanges = null;
        }

        public override void Update(int node)
        {
            if (OnUpdateChanges == null)
            {
                return;
            }
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            // The leaf is looked up again on every update rather than cached.
            int levelLeaf = dbRoot.GetLeaf(dbRoot.GetServerDBBranch("USER"), ":LEVEL");
            OnUpdateChanges((uint)dbRoot.GetValue64(node), (byte)dbRoot.GetValue8(levelLeaf));
        }
    }
}
