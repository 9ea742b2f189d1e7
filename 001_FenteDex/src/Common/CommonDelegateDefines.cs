/*
 * Declares four void callback signatures, taking nothing, an int, any object or a Unity
 * GameObject.
 */
using UnityEngine;
using System;
using T3Sheets;
using Common;

namespace Common
{
    public class CommonDelegateDefines
    {
        public delegate void CommonVVDelegate();

        public delegate void CommonVIDelegate(int intgrate);

        public delegate void CommonVSDelegate(System.Object obj);

        public delegate void CommonVGDelegate(GameObject go);
    }
}
