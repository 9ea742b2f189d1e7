using System;
using UnityEngine;
using T3GameHelper;

namespace FenteDex
{
    public class RSingleton<T> where T : class, new()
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
            get 
            {
                if (_Instance == null)
                {
                    _Instance = Activator.CreateInstance<T>();
                }

                return _Instance;
            }
        }

        public static void CreateInstance()
        {
            if (_Instance == null)
            {
                _Instance = Activator.CreateInstance<T>();
            }
        }
    }
}
