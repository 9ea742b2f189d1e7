/*
 * Property observer that passes the changed node's 32-bit value from DBRoot to OnUpdateChanges.
 * With no handler the update is skipped without reading, and Reset removes the handler again.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:GIVE_ENERGY_FRIEND_NUM_LIMIT and reports the new value.
    /// </summary>
    public class GiveEnergy2FriendNumLimitObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int times);
        public UpdateChanges OnUpdateChanges;

        public GiveEnergy2FriendNumLimitObserver()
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
            OnUpdateChanges(RSingleton<DBRoot>.GetInstance().GetValue32(node));
        }
    }
}
