using System;

namespace VelnoLin.Infrastructure.Advanced.WindowsServiceManagement
{
    /// <summary>
    /// The recovery options of a Windows service: restart after a failure with the given delays, and reset the
    /// failure count after an error-free period.
    /// </summary>
    public class ServiceRestartDescriptor
    {
        public ServiceRestartDescriptor(string serviceName, int errorFreePeriodUntilResetInSeconds, int[] restartDelaysInMilliseconds)
        {
            if (errorFreePeriodUntilResetInSeconds < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(errorFreePeriodUntilResetInSeconds));
            }

            ServiceName = serviceName;
            ErrorFreePeriodUntilResetInSeconds = errorFreePeriodUntilResetInSeconds;
            RestartDelaysInMilliseconds = restartDelaysInMilliseconds ?? new int[0];
        }

        public string ServiceName { get; }

        public int ErrorFreePeriodUntilResetInSeconds { get; }

        public int[] RestartDelaysInMilliseconds { get; }
    }
}
