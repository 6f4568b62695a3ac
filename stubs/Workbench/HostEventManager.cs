// Plain stand-in of the host workbench: the named events and their manager.
using System;
using System.Collections.Generic;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Holds the named events; the workbench raises them with Fire.</summary>
    public class HostEventManager : IEventManager
    {
        private readonly Dictionary<string, HostEvent> events = new Dictionary<string, HostEvent>();

        public HostEventManager()
        {
            foreach (string name in new string[] { "ViewSelectedEvent", "ApplicationExit", "ProjectOpened", "ProjectClosed", "CultureChanged", "DeviceTypeChanged" })
            {
                events.Add(name, new HostEvent());
            }
        }

        public IEvent GetEvent(string name, bool create, EventPromoteFlags flags)
        {
            HostEvent ev;
            if (!events.TryGetValue(name, out ev) && create)
            {
                ev = new HostEvent();
                events.Add(name, ev);
            }
            return ev;
        }

        public object this[string name]
        {
            get { return GetEvent(name, true, EventPromoteFlags.Global); }
        }

        /// <summary>Calls every handler of the named event.</summary>
        public void Fire(string name, object sender, EventArgs e)
        {
            ((HostEvent)GetEvent(name, true, EventPromoteFlags.Global)).Targets.Fire(sender, e);
        }

        private class HostEvent : IEvent
        {
            private EventTargets targets = new EventTargets();

            public EventTargets Targets
            {
                get { return targets; }
                set { targets = value; }
            }
        }
    }
}
