/*
 * Base view model that runs a series of health measurements through a system health REST client,
 * one for each test configuration, and shows each as a result row. StartCommand calls
 * RunTestImplementation, which derived classes override, and StartCancelableTests toggles between
 * starting and cancelling. While a run is active, this instance is the coordinator's running test
 * and owns _analysisCts, which RunTest checks between measurements. The finally block clears that
 * state so other instances' commands can run again.
 */
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Commands;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    public abstract class TestViewModelBase : NotifyPropertyChangedBase
    {
        private readonly ITestCoordinator _testCoordinator;

        /// <summary>
        /// Used for reporting errors.
        /// </summary>
        protected readonly ILoggerService _loggerService;

        protected readonly ILogger _logger;

        private string _startCancelButtonText;

        protected CancellationTokenSource _analysisCts;

        private Task _runTestsTask;

        private readonly IDialogService _dialogService;

        private string _headerText;

        private ObservableCollection<TestResultViewModel> _performanceItems = new();

        private OwsCommand _startCommand;

        /// <summary>
        /// Show a manngemebt interface to control the test and view the results.
        /// </summary>
        public TestViewModelBase(ILoggerService loggerService, ITestCoordinator testCoordinator, IDialogService dialogService)
        {
            _testCoordinator = testCoordinator;
            _dialogService = dialogService;
            _loggerService = loggerService;
            _logger = _loggerService.GetLogger($"{this.GetType().Name}");
            _startCancelButtonText = GetStartText();
            // CanExecute is true only when no test is running or this instance is the running one.
            // That lets the same button cancel its own run while other instances stay disabled.
            StartCommand = new OwsCommand(_ => RunTestImplementation(), _ => _testCoordinator.RunningTestInstance is null || _testCoordinator.RunningTestInstance == this);
        }

        public string HeaderText
        {
            get => _headerText;
            protected set
            {
                _headerText = value;
            }
        }

        public ObservableCollection<TestResultViewModel> PerformanceItems
        {
            get => _performanceItems;
            protected set
            {
                _performanceItems = value;
            }
        }

        public string StartCancelButtonText
        {
            // The getter falls back to the start caption if the setter was given null.
            get => _startCancelButtonText ??= GetStartText();
            set
            {
                if (_startCancelButtonText != value)
                {
                    _startCancelButtonText = value;
                    RaisePropertyChanged();
                }
            }
        }

        public OwsCommand StartCommand
        {
            get => _startCommand;
            protected set
            {
                _startCommand = value;
            }
        }

        /// <summary>
        /// React to Another test starting.
        /// </summary>
        public void RunningTestHasChanged() => StartCommand.RaiseCanExecuteChangedEvent();

        protected virtual void RunTestImplementation()
        {

        }

        /// <summary>
        /// Must be called inside the runTests delegate of StartCancelableTests, because it reads
        /// _analysisCts.Token, which is null outside a run. Without an initialization delegate, one
        /// measurement with the first configuration runs first and its result is discarded. First
        /// throws if TestConfigurations.Items is empty.
        /// </summary>
        protected async Task RunTest(Func<SystemHealthClient, TestConfiguration, Task<PerformanceInfo>> getMeasurement, Func<SystemHealthClient, Task> initialization = null)
        {
            SystemHealthClient systemHealthClient = new SystemHealthClient(SystemHealthClient.GetConfiguration(), _loggerService);

            if (initialization is not null)
            {
                await initialization(systemHealthClient);
            }
            else
            {
                await getMeasurement(systemHealthClient, TestConfigurations.Items.First());
            }

            // Clearing here removes the "Initalizing" row added by StartCancelableTests.
            PerformanceItems.Clear();

            foreach (var testConfig in TestConfigurations.Items)
            {
                // Cancellation is checked only before each configuration, and getMeasurement
                // receives no token. A cancel takes effect once the current measurement returns.
                _analysisCts.Token.ThrowIfCancellationRequested();

                // The row is added before measuring, so a cancel or error labels this pending row
                // through MarkLastItemFinished.
                TestResultViewModel testResultViewModel = new(testConfig.BytesWithLongPostfix);

                PerformanceItems.Add(testResultViewModel);

                var performanceInfo = await getMeasurement(systemHealthClient, testConfig);

                _logger.LogPerformanceInfo(performanceInfo);

                testResultViewModel.Finished(performanceInfo);
            }
        }

        /// <summary>
        /// The method is async void, so every exception is caught here. On the second call while
        /// running, it cancels and awaits the same task. When cancelled, that task's
        /// OperationCanceledException reaches both the original call and the cancelling call, so
        /// each labels the last row "Canceled" and runs the cleanup.
        /// </summary>
        protected async void StartCancelableTests(Func<Task> runTests)
        {
            try
            {
                if (_analysisCts is null)
                {
                    // *** Start Cancelable Test
                    _analysisCts = new CancellationTokenSource();
                    this.StartCancelButtonText = "Cancel";

                    _testCoordinator.RunningTestInstance = this;
                    PerformanceItems.Clear();
                    TestResultViewModel testResultViewModel = new("Initalizing");
                    this.PerformanceItems.Add(testResultViewModel);

                    this._runTestsTask = runTests();
                    // The rest of this method, including the finally block, does not resume on the
                    // captured synchronization context.
                    ConfiguredTaskAwaitable configuredTaskAwaitable = _runTestsTask.ConfigureAwait(false);
                    await configuredTaskAwaitable;
                }
                else
                {
                    _analysisCts.Cancel();
                    await _runTestsTask;
                }
            }
            catch (OperationCanceledException)
            {
                MarkLastItemFinished("Canceled");
            }
            catch (Exception ex)
            {
                MarkLastItemFinished("Error");
                _logger.Error(ex);
                _dialogService.ShowUserMessage("Error", ex.Message, VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon.Error);
            }
            finally
            {
                // The source is disposed and set to null, so the next call takes the start branch
                // again.
                _analysisCts?.Dispose();
                _analysisCts = null;
                this.StartCancelButtonText = GetStartText();
                _testCoordinator.RunningTestInstance = null;
            }
        }

        /// <summary>
        /// Derived classes can override this to change the idle caption. It is used in the
        /// constructor and after every run.
        /// </summary>
        protected virtual string GetStartText() => "Start Analysis";

        private void MarkLastItemFinished(string label)
        {
            // Does nothing when there are no rows. Otherwise it finishes the last row with a
            // result whose only content is the label as its error.
            if (this.PerformanceItems.LastOrDefault() is { } d)
                d.Finished(new() { Error = label });
        }
    }
}
