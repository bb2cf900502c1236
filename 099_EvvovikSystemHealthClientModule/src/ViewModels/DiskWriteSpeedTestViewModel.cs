/*
 * Runs the disk write speed check by handing two server calls to the base class's RunTest. One
 * call measures write speed for a given test configuration, and the other prepares the health test
 * buffers on the server. Both calls go through the SystemHealthClient that RunTest supplies, and
 * both return the server's answer unchanged.
 */
using Newtonsoft.Json;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    public class DiskWriteSpeedTestViewModel : TestViewModelBase
    {
        #region API

        /// <summary>
        /// ctor
        /// </summary>
        public DiskWriteSpeedTestViewModel(ITestCoordinator testCoordinator, ILoggerService loggerService, IDialogService dialogService)
            : base(loggerService, testCoordinator, dialogService)
        {
            HeaderText = "Disk Write Performance";
        }

        /// <summary>
        /// Run the disk write speed test
        /// </summary>
        protected override void RunTestImplementation()
        {
            StartCancelableTests(RunDiskWriteSpeedTest);
        }

        #endregion

        #region Helper methods

        private static async Task<PerformanceInfo> GetDiskWriteSpeedMeasurement(SystemHealthClient client, TestConfiguration measurement)
        {
            // CancellationToken.None means this request is not tied to any cancellation token.
            return await client.RunDiskWriteSpeedTest(measurement, CancellationToken.None).ConfigureAwait(true);
        }

        private async Task<bool> PrepareHealthTestBuffers(SystemHealthClient client)
        {
            // Returns the server's boolean answer for the buffer preparation, also without a
            // cancellation token.
            return await client.PrepareHealthTestBuffers(CancellationToken.None).ConfigureAwait(true);
        }

        private Task RunDiskWriteSpeedTest()
        {
            return RunTest(GetDiskWriteSpeedMeasurement, PrepareHealthTestBuffers);
        }
        #endregion
    }
}
