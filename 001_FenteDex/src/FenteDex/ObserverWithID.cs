using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Observer that carries a caller-chosen id and passes it to OnUpdateChanges, so one handler
    /// can serve several watched leaves.
    /// </summary>
    public class ObserverWithID : IPropertyObserver
    {
        public delegate void UpdateChanges(int id);
        public UpdateChanges OnUpdateChanges;

        private int mID;

        public ObserverWithID(int id)
        {
            mID = id;
        }

        public int ID
        {
            get { return mID; }
        }

        public void Reset()
        {
            OnUpdateChanges = null;
        }

        public override void Update(int node)
        {
            if (OnUpdateChanges != null)
            {
                OnUpdateChanges(mID);
            }
        }
    }
}
