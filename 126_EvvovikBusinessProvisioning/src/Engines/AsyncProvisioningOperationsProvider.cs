using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.Provisioning.Commands.Factories;
using Evvovik.Business.Provisioning.Commands.Progress;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Engines
{
    /// <summary>
    /// The provisioning engine: runs an operation's command chain (the prototype chain of its provisioning type for
    /// its mode), creating each command from the models and running it through the command service, and reports
    /// each command's start and end. A failed command stops the chain; ExecuteRemainingCommandsAsync runs the
    /// operation's chain again from that command.
    /// </summary>
    public class AsyncProvisioningOperationsProvider : IAsyncProvisioningOperationsProvider
    {
        /// <summary>
        /// The chain holds command types, so ExecuteAsync is closed over each type at run time.
        /// </summary>
        private static readonly MethodInfo ExecuteMethod = typeof(IAsyncCommandService).GetMethod(nameof(IAsyncCommandService.ExecuteAsync));

        private readonly ProvisioningCommandPrototypeChainFactoryProvider _chainFactoryProvider;
        private readonly CommandFactory _commandFactory;
        private readonly IAsyncCommandService _commandService;
        private readonly ObservableProvisioningCommandExecutionProgress _progress;
        private readonly IOwsContainer _container;
        /// <summary>
        /// Keyed by provisioning type and mode, not by operation, so operations that share both
        /// also share the resume point.
        /// </summary>
        private readonly Dictionary<(ProvisioningType, ProvisioningMode), int> _nextCommandIndex = new Dictionary<(ProvisioningType, ProvisioningMode), int>();

        public AsyncProvisioningOperationsProvider(ProvisioningCommandPrototypeChainFactoryProvider chainFactoryProvider, CommandFactory commandFactory,
            IAsyncCommandService commandService, ObservableProvisioningCommandExecutionProgress progress, IOwsContainer container)
        {
            _chainFactoryProvider = chainFactoryProvider ?? throw new ArgumentNullException(nameof(chainFactoryProvider));
            _commandFactory = commandFactory ?? throw new ArgumentNullException(nameof(commandFactory));
            _commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));
            _progress = progress ?? throw new ArgumentNullException(nameof(progress));
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public IDisposable SubscribeToProgress(IObserver<ProvisioningEngineProgressInfo> observer) => _progress.Subscribe(observer);

        public Task ExecuteAsync(ProvisioningOperation operation, CancellationToken cancellationToken) => RunAsync(operation, 0, cancellationToken);

        public Task ExecuteRemainingCommandsAsync(ProvisioningOperation operation, CancellationToken cancellationToken)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            // Without an entry, next stays 0 and the whole chain runs.
            _nextCommandIndex.TryGetValue((operation.ProvisioningType, operation.ProvisioningMode), out var next);
            return RunAsync(operation, next, cancellationToken);
        }

        public Task<TResult> QueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken = default) where TQuery : IQuery<TResult>
        {
            // The handler is resolved anew for every query.
            return _container.Resolve<IAsyncQueryHandler<TQuery, TResult>>().HandleAsync(query, cancellationToken);
        }

        private async Task RunAsync(ProvisioningOperation operation, int firstCommand, CancellationToken cancellationToken)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            var key = (operation.ProvisioningType, operation.ProvisioningMode);
            // The chain is built anew on every run, and the stored index is applied to it.
            var chain = _chainFactoryProvider.ProvideFor(operation.ProvisioningType).CreateFor(operation.ProvisioningMode).ToList();

            for (var index = firstCommand; index < chain.Count; index++)
            {
                // Cancellation is only checked between commands.
                cancellationToken.ThrowIfCancellationRequested();
                // Stored before the command runs, so after a failure or cancellation the remaining
                // run starts with that command again.
                _nextCommandIndex[key] = index;
                var command = _commandFactory.Create(chain[index]);
                // With 4 commands the starts report 0, 25, 50 and 75, and the successes 25, 50, 75
                // and 100.
                var progress = (int)(100.0 * index / chain.Count);
                _progress.ReportStarting(command, progress);
                try
                {
                    // Invoke wraps exceptions thrown before the task is returned in
                    // TargetInvocationException; failures of the task itself come from the await.
                    await ((Task)ExecuteMethod.MakeGenericMethod(chain[index]).Invoke(_commandService, new object[] { command, cancellationToken })).ConfigureAwait(false);
                }
                catch
                {
                    // Reported with the starting percentage, then rethrown; the stored index still
                    // points at this command.
                    _progress.ReportFailed(command, progress);
                    throw;
                }

                _progress.ReportSucceeded(command, (int)(100.0 * (index + 1) / chain.Count));
            }

            // After a full run, ExecuteRemainingCommandsAsync finds nothing left to run.
            _nextCommandIndex[key] = chain.Count;
        }
    }
}
