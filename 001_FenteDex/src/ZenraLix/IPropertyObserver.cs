/*
 * Base listener whose virtual Update receives node ids from FlushObserversCalls.
 */
namespace ZenraLix
{
    public class IPropertyObserver
    {
        public IPropertyObserver() { }
        ~IPropertyObserver() { }

        public virtual void Update(int node) { }
    }
}
