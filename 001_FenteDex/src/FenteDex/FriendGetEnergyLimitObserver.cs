/*
 * Property observer that reads the changed node as a 32-bit value from DBRoot and hands it to
 * OnUpdateChanges. Updates are ignored while no handler is set, and Reset clears the handler.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:FRIEND_GET_ENERGY_LIMIT and reports the new value.
    /// </summary>
    public class FriendGetEnergyLimitObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int times);
        public UpdateChanges OnUpdateChanges;

        public FriendGetEnergyLimitObserver()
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
