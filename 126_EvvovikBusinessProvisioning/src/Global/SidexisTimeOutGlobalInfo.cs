/*
 * Default timeouts, all in seconds. The share validation contexts take milliseconds instead, so
 * the 90-second share check here equals 90000 ms there.
 */
namespace Evvovik.Business.Provisioning.Global
{
    public static class SidexisTimeOutGlobalInfo
    {
        public const int DefaultRestartSqlServerInstanceTimeOutInSeconds = 60;

        public const int DefaultRestartSidexisRestServiceTimeOutInSec = 90;

        public const int DefaultStopSidexisRestServiceTimeOutInSec = 60;

        public const int DefaultServiceUninstallTimeOutInSec = 90;

        public const int ShareCheckTimeOutInSec = 90;

        public const int ShareCreateTimeOutInSec = 90;

        public const int ShareDeleteTimeOutInSec = 90;
    }
}
