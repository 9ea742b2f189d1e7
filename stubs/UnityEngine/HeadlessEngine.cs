// NOT a Unity API. Part of the stand-in for the Unity engine: the headless host that owns the scene (root objects, live
// scripts, pending destroys) and runs frames. A player program or a test drives it:
//   HeadlessEngine.DataRoot = "...";   // the project's data folder (default: env GAME_DATA_ROOT, else <current dir>/data)
//   HeadlessEngine.Step(0.033f);        // one frame: FixedUpdate, Start of new scripts, Update, Invoke timers, coroutines,
//                                       // LateUpdate, end-of-frame coroutines, Destroy()s, level loads; Time advances first
//   HeadlessEngine.Reset();             // forget every object and all engine state (several scenes in one process)
//   HeadlessEngine.Roots                // the scene's root GameObjects
// Message order follows the engine: Awake (inside AddComponent/Instantiate/SetActive when the object becomes active),
// OnEnable, Start (before the script's first Update), Update, LateUpdate, OnDisable, OnDestroy (only after Awake).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class HeadlessEngine
    {
        internal static int s_TemplateDepth;
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        static string s_DataRoot;

        /// <summary>The scene's root GameObjects (a copy).</summary>
        public static GameObject[] Roots
        {
            get
            {
                List<GameObject> r = new List<GameObject>();
                foreach (GameObject go in s_Roots) if (!go.m_Destroyed) r.Add(go);
                return r.ToArray();
            }
        }

        /// <summary>The project's data folder (Resources/, Levels/, bundles...). Default: env GAME_DATA_ROOT, else "&lt;current dir&gt;/data".</summary>
        public static string DataRoot
        {
            get
            {
                if (s_DataRoot == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_ROOT");
                    s_DataRoot = !string.IsNullOrEmpty(env) ? env : Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                return s_DataRoot;
            }
            set { s_DataRoot = value; }
        }

        /// <summary>Writes Debug.Log output to stderr (default true). Log callbacks are called either way.</summary>
        public static bool LogToConsole = true;

        /// <summary>Value of Application.platform (default WindowsPlayer).</summary>
        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;

        /// <summary>Value of Debug.isDebugBuild (default: env UNITY_DEBUG_BUILD == "1").</summary>
        public static bool IsDebugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1";

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            if (deltaTime < 0f) deltaTime = 0f;
            Time.Advance(deltaTime);

            // fixed steps
            Time.s_FixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // Catch-up is capped at 10 fixed steps per frame, and a frame that hits the cap throws
            // away the leftover accumulator; Unity bounds catch-up through Time.maximumDeltaTime
            // instead.
            while (Time.s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps < 10)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_FixedTime += Time.fixedDeltaTime;
                fixedSteps++;
                RunStarts();
                CallOnLive("FixedUpdate");
                Coroutines.Resume(Coroutines.WaitKind.FixedUpdate);
            }
            if (fixedSteps == 10) Time.s_FixedAccumulator = 0f;

            RunStarts();
            CallOnLive("Update");
            Invoker.Run();
            Coroutines.Resume(Coroutines.WaitKind.Frame);
            CallOnLive("LateUpdate");
            Coroutines.Resume(Coroutines.WaitKind.EndOfFrame);
            RunPendingDestroys();
            LevelLoader.RunPending();
        }

        /// <summary>Forgets every object (marked destroyed, no messages) and resets time, timers, coroutines, caches, levels.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_All.ToArray())
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_All.Clear();
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_PendingDestroys.Clear();
            s_TemplateDepth = 0;
            Coroutines.Clear();
            Invoker.Clear();
            Time.ResetClock();
            AssetFiles.ClearCaches();
            LevelLoader.Clear();
            Input.ResetState();
            PlayerPrefs.Reload();
        }

        /// <summary>Sends OnApplicationQuit to the live scripts and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed) MessageInvoker.Call(mb, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        // ================= internal: objects =================

        internal static void RegisterGameObject(GameObject go)
        {
            s_All.Add(go);
            if (!go.m_IsTemplate)
            {
                s_Roots.Add(go);
                go.m_ActiveCache = go.m_ActiveSelf;
            }
        }

        internal static IEnumerable<GameObject> AllLiveGameObjects()
        {
            foreach (GameObject go in s_All.ToArray())
                if (!go.m_Destroyed && !go.m_IsTemplate) yield return go;
        }

        /// <summary>activeSelf of the object and all its parents, and not a template.</summary>
        internal static bool ComputeActive(GameObject go)
        {
            if (go.m_Destroyed) return false;
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!g.m_ActiveSelf || g.m_IsTemplate) return false;
            }
            return true;
        }

        /// <summary>activeSelf of the object and all its parents (templates included): used by the GetComponent(s)InChildren filters.</summary>
        internal static bool ComputeActiveChain(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                if (!t.m_GameObject.m_ActiveSelf) return false;
            return true;
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            GameObject go = t.m_GameObject;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(go);
            t.m_Parent = newParent;
            if (newParent != null) newParent.m_Children.Add(t);
            else if (!go.m_IsTemplate && !go.m_Destroyed) s_Roots.Add(go);
        }

        /// <summary>Sends Awake/OnEnable/OnDisable to the scripts of the subtree whose active state changed.</summary>
        internal static void RefreshTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool active = ComputeActive(go);
            if (active != go.m_ActiveCache)
            {
                go.m_ActiveCache = active;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null) RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                RefreshTree(child.m_GameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || (object)mb.m_GameObject == null) return;
            bool goActive = ComputeActive(mb.m_GameObject);
            if (goActive && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                MessageInvoker.Call(mb, "Awake", null, false);
                if (mb.m_Destroyed) return;
                goActive = ComputeActive(mb.m_GameObject);
            }
            bool want = goActive && mb.m_Enabled;
            if (want && !mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = true;
                MessageInvoker.Call(mb, "OnEnable", null, false);
            }
            else if (!want && mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                MessageInvoker.Call(mb, "OnDisable", null, false);
            }
            if (!goActive) Coroutines.StopAll(mb);
        }

        internal static Component AddComponent(GameObject go, Type type, bool withRequirements)
        {
            if (go.m_Destroyed) return null;
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type.");
                return null;
            }
            if (type == typeof(Transform)) return go.m_Transform;
            if (withRequirements)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && go.GetComponent(req) == null) AddComponent(go, req, true);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                s_Behaviours.Add(mb);
                if (!go.m_IsTemplate) RefreshBehaviour(mb);
            }
            return c;
        }

        // ================= internal: frame =================

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    object r = MessageInvoker.Call(mb, "Start", null, false);
                    IEnumerator routine = r as IEnumerator;
                    if (routine != null && !mb.m_Destroyed) mb.StartCoroutine(routine);
                }
                if (!any) break;
            }
        }

        static void CallOnLive(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledCalled) continue;
                MessageInvoker.Call(mb, message, null, false);
            }
        }

        /// <summary>Sends a message (with an optional argument) to every live, active script.</summary>
        internal static void SendToAllActive(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !ComputeActive(mb.m_GameObject)) continue;
                MessageInvoker.Call(mb, message, arg, hasArg);
            }
        }

        // ================= internal: destruction =================

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunPendingDestroys()
        {
            if (s_PendingDestroys.Count == 0) return;
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < s_PendingDestroys.Count; i++)
            {
                if (s_PendingDestroys[i].Value <= Time.time) { due.Add(s_PendingDestroys[i]); s_PendingDestroys.RemoveAt(i); i--; }
            }
            foreach (KeyValuePair<Object, float> kv in due) DestroyNow(kv.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                if (mb.m_EnabledCalled)
                {
                    mb.m_EnabledCalled = false;
                    MessageInvoker.Call(mb, "OnDisable", null, false);
                }
                if (mb.m_Awoken) MessageInvoker.Call(mb, "OnDestroy", null, false);
                Coroutines.StopAll(mb);
                Invoker.Cancel(mb, null);
                s_Behaviours.Remove(mb);
            }
            if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_BeingDestroyed) return;
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go, subtree);
            foreach (GameObject g in subtree) g.m_BeingDestroyed = true;
            // OnDisable, then OnDestroy, for every script of the subtree
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed) continue;
                    if (mb.m_EnabledCalled)
                    {
                        mb.m_EnabledCalled = false;
                        MessageInvoker.Call(mb, "OnDisable", null, false);
                    }
                }
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed) continue;
                    if (mb.m_Awoken) MessageInvoker.Call(mb, "OnDestroy", null, false);
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(go);
            t.m_Parent = null;
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        Coroutines.StopAll(mb);
                        Invoker.Cancel(mb, null);
                        s_Behaviours.Remove(mb);
                    }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
                g.m_ActiveCache = false;
                s_All.Remove(g);
            }
        }

        internal static void CollectSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) CollectSubtree(c.m_GameObject, into);
        }
    }
}
