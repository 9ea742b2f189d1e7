/*
 * Property observer that reads the changed database node's 64-bit new and previous values from
 * DBRoot and passes both to OnUpdateChanges. Nothing is read while no handler is set. Reset drops
 * the handler.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:EXP_VALUE and reports the new and the previous value.
    /// </summary>
    public class ExpObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(long exp, long old);
        public UpdateChanges OnUpdateChanges;

        public ExpObserver()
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
            long newValue = 0;
            long oldValue = 0;
            RSingleton<DBRoot>.GetInstance().GetAllValue64(node, out newValue, out oldValue);
            OnUpdateChanges(newValue, oldValue);
        }
    }
}
