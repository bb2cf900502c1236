using System.Diagnostics;
using System.Threading;
using Evvovik.SystemHealth.Configuration;

namespace Evvovik.SystemHealth.Common
{
    public partial class PerformanceMeasurement
    {
        /// <summary>
        /// A measurement of the given category; the timer does not run until StartTimer.
        /// maxTimeMilliseconds of zero or less means no timeout, the config gives the rating
        /// thresholds (none: every executed test rates red).
        /// </summary>
        public PerformanceMeasurement(EnumMeasurementType category, string title, CancellationToken cancellationToken, long maxTimeMilliseconds, ThresholdConfiguration config)
        {
            _category = category;
            _title = title;
            _cancellationToken = cancellationToken;
            _maxTimeMilliseconds = maxTimeMilliseconds;
            _config = config;
            _stopWatch = new Stopwatch();
        }
    }
}
