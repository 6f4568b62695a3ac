// Plain stand-in of the host workbench: its timer.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// A timer raising <see cref="Tick"/> every <see cref="Interval"/> milliseconds while started,
    /// on a pool thread; it can be stopped and started again.
    /// </summary>
    public class UtahTimer : IDisposable
    {
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        public event EventHandler Tick;

        public UtahTimer()
        {
            _timer.AutoReset = true;
            _timer.Elapsed += OnElapsed;
        }

        public int Interval
        {
            set { _timer.Interval = value; }
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }

        private void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            EventHandler handler = Tick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
