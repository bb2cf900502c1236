/*
 * Runs the database performance check from the client side. The run hook hands GetDBMeasurement to
 * the base class's cancelable start. That method asks the server for three database measurements
 * in one call and turns each returned result into a finished result row in PerformanceItems. The
 * base class's analysis cancellation source is what lets the request be stopped.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvovik.SystemHealth.Configuration;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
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
            StartCancelableTests(GetDBMeasurement);
        }
        #endregion

        #region Helper methods

        private async Task GetDBMeasurement()
        {
            // The server runs the database measurements (large and small commits, exact search
            // read) and answers one result per measurement.
            var client = new SystemHealthClient(SystemHealthClient.GetConfiguration(), _loggerService);
            var measurementTypes = new List<EnumMeasurementType> { EnumMeasurementType.LARGE_COMMITS, EnumMeasurementType.SMALL_COMMITS, EnumMeasurementType.EXACT_SEARCH_READ };
            // Passing the analysis token lets cancelling the test abort the request.
            // ConfigureAwait(true) resumes on the captured context, so the PerformanceItems
            // updates below run there.
            var results = await client.MeasureDBPerformanceAsync(measurementTypes, true, _analysisCts.Token).ConfigureAwait(true);

            // Old rows are removed only after results arrive, so if the request throws or is
            // cancelled, the previous rows stay in place.
            PerformanceItems.Clear();
            foreach (var performanceInfo in results)
            {
                _logger.LogPerformanceInfo(performanceInfo);
                var testResultViewModel = new TestResultViewModel(performanceInfo.Description);
                // Each row is built from the result's description and then marked finished with
                // that same result.
                testResultViewModel.Finished(performanceInfo);
                PerformanceItems.Add(testResultViewModel);
            }
        }
        #endregion
    }
}
