using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    /// <summary>
    /// View model for the database performance panel; the measuring and result handling come from
    /// TestViewModelBase.
    /// </summary>
    public class DBAnalysisTestViewModel : TestViewModelBase
    {
        #region API

        /// <summary>
        /// ctor
        /// </summary>
        public DBAnalysisTestViewModel(ITestCoordinator testCoordinator, ILoggerService loggerService, IDialogService dialogService)
            : base(loggerService, testCoordinator, dialogService)
        {
            HeaderText = "Database Performance";
        }

        /// <summary>
        /// Run the database performance test
        /// </summary>
        protected override void RunTestImplementation()
        {
            // The measurement is started through the base class so it runs as a cancellable test.
            StartCancelableTests(GetDBMeasurement);
        }
        #endregion

        #region Helper methods

        private async Task GetDBMeasurement()
        {
            // The client call is passed together with its name, so results and log entries can
            // show which measurement produced them.
            await RunTest(
                async (client, measurement) => await GetMeasuredPerformance(
                    client.GetDBMeasurement, nameof(client.GetDBMeasurement),
                    measurement.GetParameters(), client, Results)
                );
        }
        #endregion
    }
}
