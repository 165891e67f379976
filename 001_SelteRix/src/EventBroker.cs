/*
 * Keeps a list of handlers per event name, so panels and the host can raise and receive events by
 * name without holding references to each other. It implements IShellService so the shell can keep
 * it among its services, where the drawing panel looks it up as "Events".
 */
namespace SelteRix
{
    using System;
    using System.Collections.Generic;
    using Interop.SelteRixVB;

    public class EventBroker : IShellService
    {
        private Dictionary<string, List<EventHandler>> _PublishedEvents;

        public EventBroker()
        {
            this._PublishedEvents = new Dictionary<string, List<EventHandler>>();
        }

        public void ClearAllEvents()
        {
            foreach (List<EventHandler> handlers in this._PublishedEvents.Values)
            {
                handlers.Clear();
            }
            this._PublishedEvents.Clear();
        }

        /// <summary>
        /// Calling this again for a known name changes nothing, and the event keeps its handlers.
        /// </summary>
        public void PublishEvent(string eventName)
        {
            if (!this._PublishedEvents.ContainsKey(eventName))
            {
                this._PublishedEvents.Add(eventName, new List<EventHandler>());
            }
        }

        /// <summary>
        /// Creates the event if needed. A handler added twice is called twice per firing.
        /// </summary>
        public void SubscribeEvent(string eventName, EventHandler eventHandler)
        {
            if (!this._PublishedEvents.ContainsKey(eventName))
            {
                this.PublishEvent(eventName);
            }
            this._PublishedEvents[eventName].Add(eventHandler);
        }

        /// <summary>
        /// Firing an unknown name does nothing. Handlers run synchronously in subscription order;
        /// an exception from one stops the rest, and subscribing to the same event from inside a
        /// handler makes the enumeration throw.
        /// </summary>
        public void FireEvent(string eventName, object eventSender, EventArgs eventArguments)
        {
            if (this._PublishedEvents.ContainsKey(eventName))
            {
                foreach (EventHandler eh in this._PublishedEvents[eventName])
                {
                    eh(eventSender, eventArguments);
                }
            }
        }

        #region IShellService Members

        public void Run(IShell runningShell)
        {
        }

        /// <summary>
        /// Drops every subscription, so the broker no longer keeps any handler reachable.
        /// </summary>
        public void Dispose()
        {
            this.ClearAllEvents();
        }

        #endregion
    }
}
