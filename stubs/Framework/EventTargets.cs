// Plain stand-in of the host workbench: the handler list of a named event.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>
    /// Handlers of an event, of any delegate type taking (sender, args). Removal is by delegate equality.
    /// </summary>
    public class EventTargets
    {
        private readonly List<Delegate> handlers = new List<Delegate>();

        public static EventTargets operator +(EventTargets targets, Delegate handler)
        {
            targets.handlers.Add(handler);
            return targets;
        }

        public static EventTargets operator -(EventTargets targets, Delegate handler)
        {
            targets.handlers.Remove(handler);
            return targets;
        }

        /// <summary>Calls every handler with sender and args; handlers may remove themselves meanwhile.</summary>
        internal void Fire(object sender, EventArgs e)
        {
            foreach (Delegate handler in handlers.ToArray())
            {
                try
                {
                    handler.DynamicInvoke(sender, e);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
