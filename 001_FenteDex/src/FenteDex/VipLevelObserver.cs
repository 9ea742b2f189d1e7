/*
 * Reports the watched DB node's 8-bit value to OnUpdateChanges on each change. After Reset clears
 * the handler, changes are ignored.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:VIP_LEVEL and reports the new level.
    /// </summary>
    public class VipLevelObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(byte level);
        public UpdateChanges OnUpdateChanges;

        public VipLevelObserver()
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
            // The cast to byte keeps only the low eight bits of what GetValue8 returns.
            OnUpdateChanges((byte)RSingleton<DBRoot>.GetInstance().GetValue8(node));
        }
    }
}
