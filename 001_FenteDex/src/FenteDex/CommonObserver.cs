using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// General observer: calls OnUpdateChanges on any change of the watched leaf or branch.
    /// </summary>
    public class CommonObserver : IPropertyObserver
    {
        public delegate void UpdateChanges();
        public UpdateChanges OnUpdateChanges;

        public CommonObserver()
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
            OnUpdateChanges();
        }
    }
}
