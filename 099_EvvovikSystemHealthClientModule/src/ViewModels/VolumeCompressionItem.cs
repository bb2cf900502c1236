/*
 * Tracks one compression-mode timing row for data binding. Run marks the row busy, Finished
 * records either an error as a cancel or the measured time, and Reset clears it. Each of these
 * raises change notifications for Result, ResultVisibility and WaitspinnerVisibility. Those
 * properties are derived purely from the three mutable fields, and the running flag takes
 * precedence over the others.
 */
using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    public class VolumeCompressionItem : NotifyPropertyChangedBase
    {
        private readonly string _displayName;
        private readonly CompressionMode _compressionMode;
        /// <summary>
        /// Stays null until a successful Finished. Reset sets it back to null, while an error
        /// result leaves any earlier value in place.
        /// </summary>
        private TimeSpan? _timeNeeded;
        private bool _isRunning;
        private bool _isCanceled;

        public VolumeCompressionItem(string displayName, CompressionMode compressionMode)
        {
            _displayName = displayName;
            _compressionMode = compressionMode;
        }

        public string DisplayName => _displayName;

        public CompressionMode CompressionMode => _compressionMode;

        /// <summary>
        /// Leaves the earlier time and cancel state untouched. They are hidden only because every
        /// derived property checks _isRunning first.
        /// </summary>
        public void Run()
        {
            _isRunning = true;

            RaisePropertyChanged(nameof(Result));
            RaisePropertyChanged(nameof(ResultVisibility));
            RaisePropertyChanged(nameof(WaitspinnerVisibility));
        }

        public void Reset()
        {
            _isRunning = false;
            _isCanceled = false;
            _timeNeeded = null;

            RaisePropertyChanged(nameof(Result));
            RaisePropertyChanged(nameof(ResultVisibility));
            RaisePropertyChanged(nameof(WaitspinnerVisibility));
        }

        public void Finished(PerformanceInfo performanceInfo)
        {
            _isRunning = false;

            // Any non-empty Error counts as a cancellation. performanceInfo must be non-null
            // because it is dereferenced here.
            if (!string.IsNullOrEmpty(performanceInfo.Error))
            {
                _isCanceled = true;
            }
            else
            {
                _timeNeeded = performanceInfo.TimeNeeded;
                _isCanceled = false;
            }

            RaisePropertyChanged(nameof(Result));
            RaisePropertyChanged(nameof(ResultVisibility));
            RaisePropertyChanged(nameof(WaitspinnerVisibility));
        }

        public TimeSpan? TimeNeeded => _timeNeeded;

        public string Result
        {
            get
            {
                if (_isRunning)
                    return string.Empty;

                // Checked before the time, so a failed rerun shows Canceled even if an older
                // successful time is still stored.
                if (_isCanceled)
                    return "Canceled";

                if (_timeNeeded.HasValue)
                    return string.Format("{0:0.00} ms", _timeNeeded.Value.TotalMilliseconds);

                return string.Empty;
            }
        }

        public Visibility ResultVisibility
        {
            get
            {
                if (_isRunning)
                    return Visibility.Hidden;

                if (_timeNeeded.HasValue)
                    return Visibility.Visible;

                if (_isCanceled)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        public Visibility WaitspinnerVisibility
        {
            get
            {
                if (_isRunning)
                    return Visibility.Visible;
                
                return Visibility.Hidden;
            }
        }
    }
}
