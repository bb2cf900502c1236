/*
 * Runs a disk read speed test through the shared base class. RunTestImplementation starts a
 * cancelable test, and that test hands the static measurement delegate to the base RunTest, which
 * supplies the client and configuration used to call the disk read endpoint.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    public class DiskReadSpeedTestViewModel : TestViewModelBase
    {
        public DiskReadSpeedTestViewModel(ITestCoordinator testCoordinator, ILoggerService loggerService, IDialogService dialogService)
            : base(loggerService, testCoordinator, dialogService)
        {
        }

        protected override void RunTestImplementation()
        {
            StartCancelableTests(DiskReadSpeedTest);
        }

        private static async Task<PerformanceInfo> GetDiskReadSpeedMeasurement(SystemHealthClient client, TestConfiguration measurement)
        {
            // No token is passed to the client call itself, and ConfigureAwait(true) resumes on
            // the captured context, such as the UI thread.
            return await client.RunDiskReadSpeedTest(measurement, CancellationToken.None).ConfigureAwait(true);
        }

        private Task DiskReadSpeedTest()
        {
            return RunTest(GetDiskReadSpeedMeasurement, null);
        }
    }
}
