/*
 * Observer for one DB node: Update reads the node as a 32-bit value from the DBRoot singleton and
 * hands it to OnUpdateChanges unchanged, so a value of 12000 arrives as 12000, meaning 1.2.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:SPEED_FACTOR and reports the new run speed factor (1/10000 units).
    /// </summary>
    public class RunSpeedObserver : IPropertyObserver
    {
        public delegate void UpdatChanges(int speed);
        public UpdatChanges OnUpdateChanges;

        public RunSpeedObserver()
        {
        }

        /// <summary>
        /// Assigning null drops every handler that was combined into the delegate.
        /// </summary>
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
            OnUpdateChanges(RSingleton<DBRoot>.GetInstance().GetValue32(node));
        }
    }
}
