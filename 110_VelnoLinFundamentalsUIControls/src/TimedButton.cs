using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A button that times out after click for TimerIntervall milli Seconds
    /// Use for filter updating or expensive commands that you don't want to be triggered
    /// more than one time per second 
    /// </summary>
    public class TimedButton : Button
    {
        #region Fields

        private int _timerIntervall; // default Timeout: ~1second

        #endregion

        #region Constructor

        public TimedButton()
        {
            TimerIntervall = 1000;
        }

        #endregion

        #region Properties

        public int TimerIntervall
        {
            get { return _timerIntervall; }
            set { _timerIntervall = value; }
        }

        #endregion

        #region Private Methods

        protected override void OnClick()
        {
            // Disabling before base.OnClick means a second click cannot arrive while the command
            // or Click handlers run; any click handler that sets IsEnabled itself is overridden
            // when the timer ticks.
            IsEnabled = false;

            // Start Timer, wait for OnTimeout to set IsEnabled=true again
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += OnTimeout;
            // Interval in milliseconds: 1000 gives a 1 s lockout; zero or negative values throw
            // here.
            dt.Interval = System.TimeSpan.FromMilliseconds(TimerIntervall);
            dt.Start();

            base.OnClick();
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Marking handled stops double-click routing to this button and its parents.
            e.Handled = true;
        }

        private void OnTimeout(object sender, System.EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt != null)
            {
                dt.Stop();
                // Unsubscribing and stopping releases this timer, so each click's timer fires only
                // once.
                dt.Tick -= OnTimeout;
            }

            // Timeout reached, enable Button again
            IsEnabled = true;
        }

        #endregion
    }
}
