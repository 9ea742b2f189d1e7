/*
 * Passes each new 32-bit value of the watched leaf to OnUpdateChanges, and does nothing while no
 * handler is set.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:BUY_ENERGY_PRICE and reports the new value.
    /// </summary>
    public class BuyEnergyPriceObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int price);
        public UpdateChanges OnUpdateChanges;

        public BuyEnergyPriceObserver()
        {
        }

        public void Reset()
        {
            // Drops the handler, so later updates are ignored.
            OnUpdateChanges = null;
        }

        public override void Update(int node)
        {
            if (OnUpdateChanges == null)
            {
                return;
            }
            // The node given by the DB is read directly as a 32-bit value.
            OnUpdateChanges(RSingleton<DBRoot>.GetInstance().GetValue32(node));
        }
    }
}
