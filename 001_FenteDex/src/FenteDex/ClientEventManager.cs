using System;
using System.Collections.Generic;
using Common;

namespace FenteDex
{
    /// <summary>
    /// Queues client events and dispatches them to the functions registered for their id. Events
    /// run only in OnUpdate (GameStateManager calls it each frame), in the order they were pushed;
    /// an event whose time lock lies in the future waits in the queue, and events pushed while
    /// dispatching run at the next update.
    /// </summary>
    public class ClientEventManager : RealSingleton<ClientEventManager>
    {
        public delegate void VoidDelegate(ClientEvent eve);

        private Dictionary<GameEventID, List<VoidDelegate>> mProcessFunctions = new Dictionary<GameEventID, List<VoidDelegate>>();
        private List<ClientEvent> mEvents = new List<ClientEvent>();
        private List<ClientEvent> mDispatching = new List<ClientEvent>();

        public ClientEvent CreateEvent()
        {
            return new ClientEvent();
        }

        public void PushEvent(ClientEvent eve)
        {
            if (eve == null)
            {
                return;
            }

            mEvents.Add(eve);
        }

        /// <summary>
        /// Queues an event with the id and no parameters.
        /// </summary>
        public void PushEvent(GameEventID id)
        {
            ClientEvent eve = CreateEvent();
            eve.SetID(id);
            PushEvent(eve);
        }

        /// <summary>
        /// A function already registered for the id is not added twice.
        /// </summary>
        public void AddProcessFunction(GameEventID id, VoidDelegate func)
        {
            if (func == null)
            {
                return;
            }

            List<VoidDelegate> funcs;
            if (!mProcessFunctions.TryGetValue(id, out funcs))
            {
                funcs = new List<VoidDelegate>();
                mProcessFunctions.Add(id, funcs);
            }

            if (!funcs.Contains(func))
            {
                funcs.Add(func);
            }
        }

        public void RemoveProcessFunction(GameEventID id, VoidDelegate func)
        {
            List<VoidDelegate> funcs;
            if (mProcessFunctions.TryGetValue(id, out funcs))
            {
                funcs.Remove(func);
            }
        }

        /// <summary>
        /// Drops the events still waiting, including the rest of a dispatch under way; the
        /// registered functions stay.
        /// </summary>
        public void ClearProcessEvent()
        {
            mEvents.Clear();
            mDispatching.Clear();
        }

        public void OnUpdate()
        {
            if (mEvents.Count == 0)
            {
                return;
            }

            float now = UnityEngine.Time.time;
            mDispatching.Clear();
            for (int i = 0; i < mEvents.Count; )
            {
                if (mEvents[i].GetTimelock() <= now)
                {
                    mDispatching.Add(mEvents[i]);
                    mEvents.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            for (int i = 0; i < mDispatching.Count; i++)
            {
                ProcessEvent(mDispatching[i]);
            }
            mDispatching.Clear();
        }

        /// <summary>
        /// Calls a copy of the function list, so functions may add or remove functions while the
        /// event runs; a function removed meanwhile is skipped. An exception in one function is
        /// logged and the others still run.
        /// </summary>
        private void ProcessEvent(ClientEvent eve)
        {
            List<VoidDelegate> funcs;
            if (!mProcessFunctions.TryGetValue(eve.GetID(), out funcs) || funcs.Count == 0)
            {
                return;
            }

            VoidDelegate[] calls = funcs.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                if (!funcs.Contains(calls[i]))
                {
                    continue;
                }

                try
                {
                    calls[i](eve);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("ClientEvent " + eve.GetID() + ": " + e.ToString());
                }
            }
        }
    }
}
