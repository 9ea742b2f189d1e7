/*
 * Reads the new and previous 64-bit values of a changed node and hands both to a single callback,
 * which Reset clears.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:BATTLE_SCORE and reports the new and the previous value.
    /// </summary>
    public class BattleScoreObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(uint battleScore, uint oldValue);
        public UpdateChanges OnUpdateChanges;

        public BattleScoreObserver()
        {
        }

        public void Reset()
        {
            OnUpdateChanges = null;
        }

        public override void Update(int node)
        {
            // With no listener, the database is not read at all.
            if (OnUpdateChanges == null)
            {
                return;
            }
            long newValue = 0;
            long oldValue = 0;
            RSingleton<DBRoot>.GetInstance().GetAllValue64(node, out newValue, out oldValue);
            // Both 64-bit values are cast to uint, which keeps only their low 32 bits.
            OnUpdateChanges((uint)newValue, (uint)oldValue);
        }
    }
}
