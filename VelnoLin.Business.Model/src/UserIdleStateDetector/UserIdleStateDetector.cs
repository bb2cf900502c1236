using System;
using System.Runtime.InteropServices;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.Model.UserIdleStateDetector
{
    /// <summary>
    /// Measures how long the station has had no user input (keyboard or mouse, system-wide) and publishes
    /// <see cref="UserIdleStateChangedEvent"/> when that time passes the idle time (the user became
    /// <see cref="UserIdleDetectionState.Inactive"/>) and when input comes again (<see cref="UserIdleDetectionState.Active"/>).
    /// It starts watching when it is created and stops when it is disposed.
    /// </summary>
    public class UserIdleStateDetector : IUserIdleStateDetector, IDisposable
    {
        /// <summary>
        /// No input for this long makes the user idle.
        /// </summary>
        public static readonly TimeSpan DefaultIdleTime = TimeSpan.FromMinutes(1);

        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);

        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly Func<TimeSpan> _getTimeSinceLastInput;
        private readonly TimeSpan _idleTime;
        private readonly object _sync = new object();
        private Timer _timer;
        private UserIdleDetectionState _detectionState = UserIdleDetectionState.Active;

        public UserIdleStateDetector(IOwsEventAggregator eventAggregator, ILoggerService loggerService)
            : this(eventAggregator, loggerService, GetTimeSinceLastInput, DefaultIdleTime, true)
        {
        }

        /// <summary>
        /// With <paramref name="startTimer"/> false, the state is checked only by <see cref="CheckIdleState"/> calls.
        /// </summary>
        protected UserIdleStateDetector(IOwsEventAggregator eventAggregator, ILoggerService loggerService, Func<TimeSpan> getTimeSinceLastInput, TimeSpan idleTime, bool startTimer)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _logger = loggerService?.GetLogger(GetType());
            _getTimeSinceLastInput = getTimeSinceLastInput ?? throw new ArgumentNullException(nameof(getTimeSinceLastInput));
            _idleTime = idleTime;
            if (startTimer)
            {
                _timer = new Timer(_ => CheckIdleState(), null, CheckInterval, CheckInterval);
            }
        }

        /// <inheritdoc />
        public UserIdleDetectionState DetectionState
        {
            get
            {
                lock (_sync)
                {
                    return _detectionState;
                }
            }
        }

        /// <summary>
        /// Compares the time since the last input with the idle time and publishes the change if the state changed.
        /// </summary>
        protected void CheckIdleState()
        {
            UserIdleStateChangedEventArgs change = null;
            lock (_sync)
            {
                TimeSpan timeSinceLastInput;
                try
                {
                    timeSinceLastInput = _getTimeSinceLastInput();
                }
                catch (Exception exception)
                {
                    // Without a way to read the input time (e.g. no interactive session) the state cannot be detected.
                    _logger?.Warn("The time of the last user input cannot be read; the user idle state is no longer detected.", exception);
                    StopTimer();
                    return;
                }

                var newState = timeSinceLastInput >= _idleTime ? UserIdleDetectionState.Inactive : UserIdleDetectionState.Active;
                if (newState != _detectionState)
                {
                    change = new UserIdleStateChangedEventArgs(_detectionState, newState);
                    _detectionState = newState;
                }
            }

            if (change != null)
            {
                _logger?.Debug($"User idle state changed from {change.OldDetectionState} to {change.NewDetectionState}.");
                _eventAggregator.GetEvent<UserIdleStateChangedEvent>().Publish(change);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                StopTimer();
            }
        }

        private void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// The time since the last keyboard or mouse input of the session (GetLastInputInfo).
        /// </summary>
        private static TimeSpan GetTimeSinceLastInput()
        {
            var lastInputInfo = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            if (!GetLastInputInfo(ref lastInputInfo))
            {
                throw new InvalidOperationException("GetLastInputInfo failed with error " + Marshal.GetLastWin32Error() + ".");
            }

            // Both are milliseconds since system start in 32 bits; the unsigned difference stays right across the wrap.
            var idleMilliseconds = unchecked((uint)Environment.TickCount - lastInputInfo.dwTime);
            return TimeSpan.FromMilliseconds(idleMilliseconds);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
    }
}
