using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Branch observer of one item slot: any change of the slot's properties calls OnItemChanged.
    /// </summary>
    public class ItemPropDBObserver : IPropertyObserver
    {
        public delegate void ItemChanged();
        public ItemChanged OnItemChanged;

        public ItemPropDBObserver()
        {
        }

        public override void Update(int node)
        {
            if (OnItemChanged != null)
            {
                OnItemChanged();
            }
        }
    }
}
