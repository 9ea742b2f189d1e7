// Part of the stand-in for the Unity engine (UnityEngine, internal): the coroutine scheduler and the Invoke timers that
// HeadlessEngine.Step runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum WaitKind { Frame, Seconds, EndOfFrame, FixedUpdate, Condition }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Clear() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if ((object)owner.m_GameObject == null || !HeadlessEngine.ComputeActive(owner.m_GameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.m_Done)
            {
                Finish(c);
                return;
            }
            object y = c.m_Routine.Current;
            c.m_WaitObject = null;
            c.m_WaitFrame = Time.frameCount;
            if (y is WaitForSeconds)
            {
                c.m_Kind = WaitKind.Seconds;
                c.m_WaitUntilTime = Time.time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForEndOfFrame) c.m_Kind = WaitKind.EndOfFrame;
            else if (y is WaitForFixedUpdate) c.m_Kind = WaitKind.FixedUpdate;
            else if (y is Coroutine || y is WWW || y is AsyncOperation)
            {
                c.m_Kind = WaitKind.Condition;
                c.m_WaitObject = y;
            }
            else if (y is IEnumerator)
            {
                Coroutine child = Start(c.m_Owner, (IEnumerator)y, null);
                c.m_Kind = WaitKind.Condition;
                c.m_WaitObject = child;
            }
            else c.m_Kind = WaitKind.Frame;
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Running.Remove(c);
        }

        static bool Ready(Coroutine c, WaitKind phase)
        {
            switch (c.m_Kind)
            {
                case WaitKind.Frame: return phase == WaitKind.Frame && Time.frameCount > c.m_WaitFrame;
                case WaitKind.Seconds: return phase == WaitKind.Frame && Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitUntilTime;
                case WaitKind.EndOfFrame: return phase == WaitKind.EndOfFrame;
                case WaitKind.FixedUpdate: return phase == WaitKind.FixedUpdate;
                case WaitKind.Condition:
                    if (phase != WaitKind.Frame || Time.frameCount <= c.m_WaitFrame) return false;
                    object w = c.m_WaitObject;
                    if (w == null) return true;
                    if (w is Coroutine) return ((Coroutine)w).m_Done;
                    if (w is WWW) return ((WWW)w).isDone;
                    if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
                    return true;
            }
            return false;
        }

        internal static void Resume(WaitKind phase)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if ((object)c.m_Owner == null || c.m_Owner.m_Destroyed) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (c.m_Owner == (object)owner && c.m_MethodName == methodName) Finish(c);
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (c.m_Owner == (object)owner && c.m_Routine == routine) Finish(c);
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (c.m_Owner == (object)owner) Finish(c);
        }
    }

    internal static class Invoker
    {
        class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
            public int frame;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() { s_Entries.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            Entry e = new Entry();
            e.owner = owner;
            e.method = method;
            e.time = Time.time + delay;
            e.repeat = repeat;
            e.frame = Time.frameCount;
            s_Entries.Add(e);
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_Entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Entries.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.owner.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (Time.time < e.time || Time.frameCount <= e.frame) continue;
                if (e.repeat > 0f) e.time += e.repeat;
                else s_Entries.Remove(e);
                object ignored;
                if (!MessageInvoker.TryCall(e.owner, e.method, null, false, out ignored))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }
    }
}
