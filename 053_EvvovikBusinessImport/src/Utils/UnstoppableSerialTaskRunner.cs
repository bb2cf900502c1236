/*
 * Runs import functions one at a time on background tasks, in the order they were enqueued, and
 * posts each result to its finished callback on the UI dispatcher. One queue guarded by one lock
 * holds the pending work; the entry at its head is the one running and is removed only after it
 * finishes, which then starts the next. An exception escaping a function, other than cancellation,
 * shows a message, is logged and shuts the application down.
 */
namespace Evvovik.Business.Import.Utils
{
    #region Usings

    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using Evvovik.Import.Resources.Properties;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    #endregion

    public class UnstoppableSerialTaskRunner
    {
        public UnstoppableSerialTaskRunner(ILoggerService loggerService, IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// A count of 1 after enqueueing means nothing was running, because a running entry stays
        /// at the head until it completes; otherwise the new entry waits for AfterInvokeAction to
        /// reach it.
        /// </summary>
        public void Enqueue(Func<object, IImportResult> action, Action<IImportResult> finishedCallback)
        {
            lock (_lock)
            {
                _actions.Enqueue(new KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>(action, finishedCallback));
                if (_actions.Count == 1)
                    ExecuteNextAction();
            }
        }

        private void ExecuteNextAction()
        {
            KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action;
            lock (_lock)
                action = _actions.Peek();
            if (action.Key == null)
                return;
            // The default token can never be canceled, so each started function runs to its end.
            var cancellationToken = default(CancellationToken);
            Task.Factory.StartNew(() => InvokeAction(action, cancellationToken), cancellationToken)
                .ContinueWith(t => AfterInvokeAction(action, t));
        }

        private void AfterInvokeAction(KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action, Task<IImportResult> t)
        {
            try
            {
                // Result rethrows a faulted task's exception wrapped in an AggregateException. A
                // canceled function yields null here, and its callback receives null.
                var result = t.Result;
                Application.Current.Dispatcher.BeginInvoke(new Action(() => action.Value.Invoke(result)));
            }
            catch (Exception ex)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.ImportObservedException, null, false));
                _logger.Error(ex.Message, ex);
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown(2)));
            }

            // Dequeues the finished entry only now and starts the next one; the lock is reentrant,
            // so ExecuteNextAction may take it again.
            lock (_lock)
            {
                _actions.Dequeue();
                if (_actions.Count > 0)
                    ExecuteNextAction();
            }
        }

        private static IImportResult InvokeAction(KeyValuePair<Func<object, IImportResult>, Action<IImportResult>> action,
            CancellationToken cancellationToken)
        {
            try
            {
                // The function receives the token boxed as an object.
                return action.Key.Invoke(cancellationToken);
            }
            catch (OperationCanceledException) { }
            return null;
        }

        #region Fields

        private readonly object _lock = new object();
        private Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>> _actions = new Queue<KeyValuePair<Func<object, IImportResult>, Action<IImportResult>>>();
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;

        #endregion
    }
}
