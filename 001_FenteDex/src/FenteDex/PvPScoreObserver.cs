/*
 * Observer for one DB node: Update reads the node as a 32-bit value from the DBRoot singleton and
 * hands it to OnUpdateChanges; while no callback is set the node is not read at all.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:PVP_SCORE and reports the new score.
    /// </summary>
    public class PvPScoreObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int score);
        public UpdateChanges OnUpdateChanges;

        public PvPScoreObserver()
        {
        }

        /// <summary>
        /// Assigning null drops every handler that was combined into the delegate, not just one.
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
