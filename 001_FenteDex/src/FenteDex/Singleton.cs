namespace FenteDex
{
    /// <summary>
    /// The per-slot singleton of the managers: one instance for each client slot
    /// (Global.g_index), made on first use. The slot logic lives in RSingleton, so
    /// Singleton&lt;T&gt; and RSingleton&lt;T&gt; of the same T share the same instances.
    /// </summary>
    public class Singleton<T> : RSingleton<T> where T : class, new()
    {
    }
}
