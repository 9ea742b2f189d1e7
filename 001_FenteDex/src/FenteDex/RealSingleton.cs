using System;

namespace FenteDex
{
    /// <summary>
    /// One instance for the whole process, shared by every client slot, made on first use.
    /// </summary>
    public class RealSingleton<T> where T : class, new()
    {
        private static T _Instance = null;

        public static T GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = Activator.CreateInstance<T>();
            }

            return _Instance;
        }

        public static T Instance
        {
            get { return GetInstance(); }
        }
    }
}
