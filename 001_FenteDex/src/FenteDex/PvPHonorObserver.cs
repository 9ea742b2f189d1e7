/*
 * Observer for one DB node: when DBRoot calls Update it reads that node's 64-bit value from the
 * DBRoot singleton, casts it to uint and passes it to the OnUpdateChanges callback; Reset detaches
 * the callback.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:PVP_HONOR and reports the new value.
    /// </summary>
    public class PvPHonorObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(uint honor);
        public UpdateChanges OnUpdateChanges;

        public PvPHonorObserver()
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
            // The cast keeps only the low 32 bits of the stored 64-bit value.
            OnUpdateChanges((uint)RSingleton<DBRoot>.GetInstance().GetValue64(node));
        }
    }
}
