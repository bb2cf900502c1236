using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils
{
    /// <summary>
    /// Runs jobs side by side on background tasks, each with the token of the current round, so
    /// <see cref="CancelAll"/> cancels every running job. Announces through
    /// <see cref="TaskRunnerStateChanged"/> when the first job starts (true) and when the last one
    /// has ended (false).
    /// </summary>
    public class CancelableSignallingTaskRunner
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private int _runningTasks;

        public CancelableSignallingTaskRunner(IOwsEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(GetType());
        }

        public bool HasRunningTasks
        {
            get
            {
                lock (_lock)
                {
                    return _runningTasks > 0;
                }
            }
        }

        /// <summary>
        /// Starts the job at once; it receives its <see cref="CancellationToken"/> as the argument.
        /// A cancelled job ends quietly, a failing one is logged.
        /// </summary>
        public void AddAndExecute(Func<object, IImportResult> function)
        {
            CancellationToken token;
            bool first;
            lock (_lock)
            {
                token = _cancellationTokenSource.Token;
                first = _runningTasks == 0;
                _runningTasks++;
            }

            if (first)
            {
                _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(true);
            }

            Task.Factory.StartNew(() => Run(function, token), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Cancels the running jobs; jobs added afterwards run with a fresh token.
        /// </summary>
        public void CancelAll()
        {
            lock (_lock)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        private void Run(Func<object, IImportResult> function, CancellationToken token)
        {
            try
            {
                function(token);
            }
            catch (OperationCanceledException)
            {
                _logger.Debug("Task cancelled.");
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message, exception);
            }
            finally
            {
                bool last;
                lock (_lock)
                {
                    _runningTasks--;
                    last = _runningTasks == 0;
                }

                if (last)
                {
                    _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(false);
                }
            }
        }
    }
}
