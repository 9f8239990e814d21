// Stand-in for the host application: the application's shared UI timers.
using System;
using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Utilities
{
    public enum TimerType
    {
        OneTime,
        INTERVAL_BASED,
        SlowTimer,
    }

    /// <summary>Keeps the tick handlers of each shared timer; the stand-in's timers tick only when raised.</summary>
    public class GlobalTimers
    {
        private static readonly GlobalTimers instance = new GlobalTimers();
        private readonly Dictionary<TimerType, EventHandler> handlers = new Dictionary<TimerType, EventHandler>();

        public static GlobalTimers Instance
        {
            get { return instance; }
        }

        public void AddTickHandler(TimerType type, EventHandler handler)
        {
            EventHandler current;
            handlers.TryGetValue(type, out current);
            handlers[type] = current + handler;
        }

        public void RemoveTickHandler(TimerType type, EventHandler handler)
        {
            EventHandler current;
            if (handlers.TryGetValue(type, out current))
            {
                handlers[type] = current - handler;
            }
        }

        /// <summary>Raises one tick of a timer.</summary>
        public void Tick(TimerType type)
        {
            EventHandler current;
            if (handlers.TryGetValue(type, out current) && current != null)
            {
                current(this, EventArgs.Empty);
            }
        }
    }
}

namespace Brimeto.SCS900.Framework.Utilities
{
    /// <summary>Makes the UI timers of each kind (not started: the caller starts them).</summary>
    public static class TimerManager
    {
        public static System.Windows.Forms.Timer CreateTimer(TimerType type)
        {
            return new System.Windows.Forms.Timer { Interval = type == TimerType.OneTime ? 100 : 1000 };
        }
    }
}
