/*
 * Raises OnTerminate after MaximumInactivityTimeSpan passes with no Retrigger call. Start sets the
 * deadline and polls it each second on a System.Threading.Timer, and every Retrigger moves the
 * deadline forward. When the deadline passes, the timer is halted and the event is raised on the
 * timer's callback thread. MaximumInactivityTimeSpan must be set before Start, which also
 * overwrites TerminationReason.
 */
using System;
using System.Threading;

namespace SidexisLinkServer
{
    public class TerminationTimer
    {
        public delegate void TimerEvent();
        public event TimerEvent OnTerminate;
        public TimeSpan MaximumInactivityTimeSpan { get; set; }

        private DateTime _shutDownTime;
        private Timer _timer;

        public string TerminationReason { get; set; }

        public void Start()
        {
            Retrigger();
            TerminationReason = "SidexisLink inactivity limit has been reached";
            // The first check runs after one second and then every second. With a 60-minute span,
            // termination comes between 60:00 and 60:01 after the last Retrigger.
            _timer = new Timer(TimerProc, null, 1000, 1000);
        }

        public void Retrigger()
        {
            _shutDownTime = DateTime.Now + MaximumInactivityTimeSpan;
        }

        private void TimerProc(object stateInfo)
        {
            if (DateTime.Compare(DateTime.Now, _shutDownTime) > 0)
            {
                // Halting the timer before invoking keeps later ticks from raising the event
                // again.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                OnTerminate?.Invoke();
            }
        }
    }
}
