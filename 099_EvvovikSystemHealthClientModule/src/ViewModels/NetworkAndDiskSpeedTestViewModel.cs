/*
 * Runs the combined network and disk read test. It follows the same pattern as the other test view
 * models: RunTestImplementation starts a cancelable test, and that test passes a static
 * measurement delegate to the base RunTest, which calls the client's combined endpoint.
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
    public class NetworkAndDiskSpeedTestViewModel : TestViewModelBase
    {
        public NetworkAndDiskSpeedTestViewModel(
            ITestCoordinator testCoordinator,
            ILoggerService loggerService,
            IDialogService dialogService)
            : base(loggerService, testCoordinator, dialogService)
        {
            // Sets the fixed heading that is shown for this test.
            HeaderText = "Combined Network and Disk Read Performance";
        }

        protected override void RunTestImplementation()
        {
            StartCancelableTests(NetworkAndDiskSpeedTest);
        }

        private static async Task<PerformanceInfo> GetNetworkAndDiskSpeedMeasurement(SystemHealthClient client, TestConfiguration measurement)
        {
            // The client call gets CancellationToken.None, and the continuation resumes on the
            // captured context.
            return await client.RunNetworkAndDiskSpeedTest(measurement, CancellationToken.None).ConfigureAwait(true);
        }

        private Task NetworkAndDiskSpeedTest()
        {
            return RunTest(GetNetworkAndDiskSpeedMeasurement, null);
        }
    }
}
