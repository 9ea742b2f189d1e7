using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches an energy leaf (USER:ENERGY or USER:MAX_ENERGY) and reports the new value.
    /// </summary>
    public class EnergyObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(int energy);
        public UpdateChanges OnUpdateChanges;

        public EnergyObserver()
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
