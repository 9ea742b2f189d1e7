/*
 * Property observer that reads the changed node as an 8-bit value, casts it to byte and passes it
 * to OnUpdateChanges. Nothing is read while no handler is set, and Reset removes the handler.
 */
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Watches USER:LEVEL and reports the new level.
    /// </summary>
    public class LevelObserver : IPropertyObserver
    {
        public delegate void UpdateChanges(byte level);
        public UpdateChanges OnUpdateChanges;

        public LevelObserver()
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
            OnUpdateChanges((byte)RSingleton<DBRoot>.GetInstance().GetValue8(node));
        }
    }
}
