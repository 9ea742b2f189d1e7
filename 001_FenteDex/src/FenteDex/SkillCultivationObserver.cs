/*
 * Observer for one DB node: Update reads the node as a 32-bit value from the DBRoot singleton and
 * passes it to OnUpdateChanges; nothing is read while no callback is set.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:SKILLCULTIVATION and reports the new value.
    /// </summary>
    public class SkillCultivationObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int skillCultivation);
        public UpdateChanges OnUpdateChanges;

        public SkillCultivationObserver()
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
