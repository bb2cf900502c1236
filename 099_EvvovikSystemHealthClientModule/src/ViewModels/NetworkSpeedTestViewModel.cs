namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    using System.Threading;
    using System.Threading.Tasks;
    using ClientModule.RestClients;
    using VelnoLin.Shell.Contracts.Dialog;
    using Common;
    using Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;

    /// <summary>
    /// Defines the <see cref="NetworkSpeedTestViewModel" />
    /// </summary>
    public class NetworkSpeedTestViewModel : TestViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkSpeedTestViewModel"/> class.
        /// </summary>
        /// <param name="testCoordinator">TestCoordinator</param>
        /// <param name="loggerService">ILoggerService</param>
        /// <param name="dialogService">IDialogService</param>
        public NetworkSpeedTestViewModel(ITestCoordinator testCoordinator, ILoggerService loggerService, IDialogService dialogService) : base(loggerService, testCoordinator, dialogService)
        {
            // Fixed heading shown above this test's results.
            HeaderText = "Network Read Performance";
        }

        /// <inheritdoc/>
        protected override void RunTestImplementation() => StartCancelableTests(Run);

        /// <summary>
        /// GetNetworkSpeedMeasurement
        /// </summary>
        /// <param name="client">The rest client</param>
        /// <param name="measurement">Measurement config</param>
        /// <returns>Task</returns>
        private static async Task<PerformanceInfo> GetNetworkSpeedMeasurement(SystemHealthClient client, TestConfiguration measurement)
        {
            // The token is None, so cancelling through StartCancelableTests does not reach this
            // request.
            return await client.RunNetworkSpeedTest(measurement, CancellationToken.None).ConfigureAwait(true);
        }

        private async Task<bool> PrepareHealthTestBuffers(SystemHealthClient client)
        {
            // Prepares the buffers on the health service before any measurement reads them; this
            // call is likewise not cancelable.
            return await client.PrepareHealthTestBuffers(CancellationToken.None).ConfigureAwait(true);
        } 
        
        /// <summary>
        /// Pairs the measurement with its buffer preparation step; RunTestImplementation wraps this
        /// in StartCancelableTests.
        /// </summary>
        private Task Run() => RunTest(GetNetworkSpeedMeasurement, PrepareHealthTestBuffers);
    }
}
