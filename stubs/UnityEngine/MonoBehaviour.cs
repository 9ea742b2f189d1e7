// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script base class. Its messages (Awake, OnEnable, Start, Update,
// LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnLevelWasLoaded...) are called by name through reflection by HeadlessEngine;
// coroutines and Invoke timers run in HeadlessEngine.Step.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledCalled;

        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = MessageInvoker.CallForEnumerator(this, methodName, value);
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.StopByRoutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.StopCoroutine(routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // ---- timers ----
        public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invoker.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
        public bool IsInvoking() { return Invoker.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
    }
}
