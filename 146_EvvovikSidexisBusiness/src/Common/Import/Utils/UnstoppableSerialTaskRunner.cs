/*
 * Runs queued import functions one at a time, in enqueue order, on an StaTaskScheduler, and passes
 * each result to its callback through the WPF application dispatcher. Enqueue adds a function and
 * callback pair, and starts execution only when the queue was empty. After each function finishes,
 * its continuation removes the finished head and starts the next entry, so the head of the queue
 * is always the running entry. A function that throws anything other than
 * OperationCanceledException causes a confirm message to be published, the error to be logged and
 * the application to be shut down, and the queue still advances. _lock guards the queue between
 * the enqueuing thread and the continuation threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Import.Utils
{
    // The type, not the sibling namespace Evvovik.Sidexis.Business.Common.ConfirmMessage.
    using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;

    public class UnstoppableSerialTaskRunner
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        /// <summary>
        /// Each entry pairs a function with its finished callback. The head stays in the queue
        /// while it runs and is removed only in AfterInvokeAction.
        /// </summary>
        private Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>> _actions;
        private StaTaskScheduler _staTaskScheduler;

        public UnstoppableSerialTaskRunner(ILoggerService loggerService, IOwsEventAggregator eventAggregator)
        {
            _actions = new Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>>();
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(GetType());
            _staTaskScheduler = new StaTaskScheduler(3);
        }


        public void Enqueue(Func<object, IImportResult> action, Action<IImportResult> finishedCallback)
        {
            lock (_lock)
            {
                _actions.Enqueue(new KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>(action, finishedCallback));

                // A count of one means nothing was running, so execution starts now. Otherwise the
                // running entry's continuation reaches this one later. Re-locking inside
                // ExecuteNextAction is allowed because lock is re-entrant.
                if (_actions.Count == 1)
                    ExecuteNextAction();
            }
        }


        private void ExecuteNextAction()
        {
            KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action;
            // A default token can never be cancelled. It is also handed to the function as its
            // object argument.
            CancellationToken cancellationToken = new CancellationToken();

            lock (_lock)
            {
                action = _actions.Peek();
            }

            if (action.Key != null)
            {
                // The continuation runs whether the task succeeded or faulted.
                Task.Factory.StartNew(() => InvokeAction(action, cancellationToken), cancellationToken, TaskCreationOptions.None, _staTaskScheduler)
                    .ContinueWith(t => AfterInvokeAction(action, t));
            }
        }

        private void AfterInvokeAction(KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action, Task<IImportResult> t)
        {
            try
            {
                // Result rethrows a fault from the function, wrapped in an AggregateException,
                // which lands in the catch below.
                var result = t.Result;
                Application.Current.Dispatcher.BeginInvoke((Action)(() => action.Value(result)));
            }
            catch (Exception e)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(new ConfirmMessage(Resources.ImportObservedException, null, false));
                _logger.Error(e.Message, e);
                // Requests shutdown with exit code 2. It is queued on the dispatcher after the
                // message is published and the error is logged.
                Application.Current.Dispatcher.BeginInvoke((Action)(() => Application.Current.Shutdown(2)));
            }
            // Runs on both paths, so the finished head is removed and the next entry starts even
            // after a failure.
            lock (_lock)
            {
                _actions.Dequeue();
                if (_actions.Count > 0)
                    ExecuteNextAction();
            }


        }


        private static IImportResult InvokeAction(KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action, CancellationToken cancellationToken)
        {
            try
            {
                return action.Key(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }

            // Reached only after an OperationCanceledException, so the callback then receives
            // null.
            return null;
        }
    }
}
