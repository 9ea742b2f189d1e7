/*
 * Passes the new and previous values of the watched DB node to OnUpdateChanges on each change,
 * narrowed to int. After Reset clears the handler, changes are ignored.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:ZHENQI and reports the new and the previous value.
    /// </summary>
    public class ZhenQiObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int zhenQi, int old);
        public UpdateChanges OnUpdateChanges;

        public ZhenQiObserver()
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
            // Both values are read as 64-bit and cast to int, so only their low 32 bits reach the
            // handler.
            OnUpdateChanges((int)newValue, (int)oldValue);
        }
    }
}
