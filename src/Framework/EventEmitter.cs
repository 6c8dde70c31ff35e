/*
 * Maps each event name to a list of callbacks, adding a callback at most once per name and running
 * that list in insertion order when the name is emitted.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public class EventEmitter : IEventEmitter
    {
        protected Dictionary<string, List<EventDelegate>> events = new Dictionary<string, List<EventDelegate>>();

        public EventEmitter()
        {

        }

        public void OnEvent(string name, EventDelegate cb)
        {
            List<EventDelegate> cbs = null;
            if (!events.ContainsKey(name))
            {
                // Lists are created on first subscription and kept after the last OffEvent, which
                // is why IsOnEvent checks Count rather than the key.
                cbs = new List<EventDelegate>(4);
                events[name] = cbs;
            }
            else
            {
                cbs = events[name];
            }
            // Registering the same delegate twice for one name has no effect, so a single OffEvent
            // removes it fully.
            if (!cbs.Contains(cb))
                cbs.Add(cb);
        }

        public void OffEvent(string name, EventDelegate cb)
        {
            // Removing a callback or name that was never added does nothing.
            if (events.ContainsKey(name))
            {
                List<EventDelegate> cbs = events[name];
                cbs.Remove(cb);
            }
        }

        /// <summary>
        /// Callbacks run right away in the order they were added. An unknown name does nothing.
        /// A copy is walked, so a callback that removes itself does not skip the next one.
        /// </summary>
        public void EmitEvent(string name, params object[] args)
        {
            if (events.ContainsKey(name))
            {
                List<EventDelegate> cbs = new List<EventDelegate>(events[name]);
                for (int i = 0; i < cbs.Count; ++i)
                {
                    EventDelegate cb = cbs[i];
                    cb(args);
                }
            }
        }

        public bool IsOnEvent(string name)
        {
            if (events.ContainsKey(name))
            {
                List<EventDelegate> cbs = events[name];
                return cbs.Count > 0;
            }
            return false;
        }
    }
}
