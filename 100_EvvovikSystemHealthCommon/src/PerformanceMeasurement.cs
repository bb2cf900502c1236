/*
 * Times one health test with a Stopwatch and grades the result against configured thresholds.
 * Callers start the timer and poll CanProceed while working; CanProceed stops the clock and
 * records an error on cancellation or once the time limit is passed. Callers then stop the timer
 * and call ToPerformanceInfo. An error message always outranks the measured time, whether Error or
 * CanProceed set it, and yields Red with no TimeNeeded.
 */
using System;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using System.Diagnostics;
using System.Threading;

namespace Evvovik.SystemHealth.Common
{
    public partial class PerformanceMeasurement
    {
        /// <summary>
        /// A limit of zero or less turns off the timeout check in CanProceed.
        /// </summary>
        private readonly long _maxTimeMilliseconds;
        private readonly CancellationToken _cancellationToken;
        private readonly EnumMeasurementType _category;
        private readonly string _title;
        private readonly Stopwatch _stopWatch;
        private readonly ThresholdConfiguration _config;
        private string _errorMsg;
        /// <summary>
        /// Set once StartTimer runs. Without it and without an error, ToPerformanceInfo leaves both
        /// the state and the time null.
        /// </summary>
        private bool _isTestExecuted;

        public EnumMeasurementType Category
        {
            get
            {
                return _category;
            }
        }

        public void StartTimer()
        {
            _isTestExecuted = true;
            _stopWatch.Start();
        }

        public void StopTimer()
        {
            if (!_stopWatch.IsRunning)
            {
               return;
            }

            _stopWatch.Stop();
        }

        public void Error(string msg)
        {
            _errorMsg = msg;
        }

        public PerformanceInfo ToPerformanceInfo()
        {
            TimeSpan? timeSpan = null;
            EnumSystemHealthState? systemState = null;

            if (!string.IsNullOrEmpty(_errorMsg))
            {
                systemState = EnumSystemHealthState.Red;
            }
            else if (_isTestExecuted)
            {
                var milliseconds = _stopWatch.Elapsed.TotalMilliseconds;

                // Both comparisons are strict. With GreenThreshold 100 and YellowThreshold 500,
                // 99.9 ms is Green, 100 ms and 250 ms are Yellow, and 500 ms is Red. A missing
                // config gives thresholds of 0, so every run is Red.
                if (milliseconds < (_config?.GreenThreshold ?? 0))
                {
                    systemState = EnumSystemHealthState.Green;
                }
                else if (milliseconds < (_config?.YellowThreshold?? 0))
                {
                    systemState = EnumSystemHealthState.Yellow;
                }
                else
                {
                    systemState = EnumSystemHealthState.Red;
                }

                timeSpan = _stopWatch.Elapsed;
            }

            var result = new PerformanceInfo()
            {
                MeasurementType = _category,
                Description = _title,
                TimeNeeded = timeSpan
            };

            result.Error = _errorMsg;
            result.ResultState = systemState;
            return result;
        }
        
        public bool CanProceed()
        {
            // A stopped clock means the run never started, was stopped, or already ended by
            // cancellation or timeout. Returning early here keeps an earlier error message from
            // being overwritten.
            if (!_stopWatch.IsRunning)
            {
                return false;
            }

            if (_cancellationToken.IsCancellationRequested)
            {
               _stopWatch.Stop();
               _errorMsg = "Cancelled by user";
               return false; 
            }

            if (_maxTimeMilliseconds > 0)
            {
                // ElapsedMilliseconds is whole milliseconds, so with a limit of 200 the run fails
                // only once 201 ms have elapsed.
                if (_stopWatch.ElapsedMilliseconds > _maxTimeMilliseconds)
                {
                    _stopWatch.Stop();
                    _errorMsg = "Timeout";
                    return false;
                }
            }

            return true;
        }
    }
}
