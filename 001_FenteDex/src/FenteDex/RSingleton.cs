/*
 * Lazily creates one T per client slot in a static array sized by Global.c_maxClientNb.
 * GetInstance(index) addresses a slot directly, while GetInstance(), Instance and CreateInstance
 * use the slot chosen by Global.g_index at call time.
 */
using System;
using UnityEngine;
namespace FenteDex
{
    public class RSingleton<T> where T : class, new()
    {
        // One instance per client slot: _Instance reads and writes the slot of Global.g_index.
        private static T[] _Instances = new T[Global.c_maxClientNb];
        private static T _Instance
        {
            get { return _Instances[Global.g_index]; }
            set { _Instances[Global.g_index] = value; }
        }

        /// <summary>
        /// An index outside 0 to c_maxClientNb minus 1 throws IndexOutOfRangeException.
        /// </summary>
        public static T GetInstance(int index)
        {
            if (_Instances[index] == null)
            {
                _Instances[index] = Activator.CreateInstance<T>();
            }

            return _Instances[index];
        }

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
            get 
            {
                if (_Instance == null)
                {
                    _Instance = Activator.CreateInstance<T>();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Fills the current slot ahead of use without returning it, and does nothing if the slot
        /// is already filled.
        /// </summary>
        public static void CreateInstance()
        {
            if (_Instance == null)
            {
                _Instance = Activator.CreateInstance<T>();
            }
        }
    }
}
