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
        private static async Task<PerformanceInfo> GetNetworkSpeedMeasurement(object client, object measurement)
        {
            // The client and measurement arrive as object and are cast here, so passing any other
            // type throws InvalidCastException. The token is None, so cancelling through
            // StartCancelableTests does not reach this request.
            var data = await ((SystemHealthClient)client).RunNetworkSpeedTest((TestConfiguration)measurement, CancellationToken.None).ConfigureAwait(true);
            return data;
        }

        private async Task<bool> PrepareHealthTestBuffers(SystemHealthClient client)
        {
            // Prepares the buffers on the health service before any measurement reads them; this
            // call is likewise not cancelable.
            var result = await client.PrepareHealthTestBuffers(CancellationToken.None).ConfigureAwait(true);
            return result;
        } 
        
        /// <summary>
        /// Pairs the measurement with its buffer preparation step; RunTestImplementation wraps this
        /// in StartCancelableTests.
        /// </summary>
        private Task Run() => RunTest(GetNetworkSpeedMeasurement, PrepareHealthTestBuffers);
    }
}
