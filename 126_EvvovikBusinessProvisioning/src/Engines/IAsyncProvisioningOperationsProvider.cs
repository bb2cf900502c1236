/*
 * Runs provisioning operations and queries asynchronously and publishes progress to observers.
 * Disposing the IDisposable returned by SubscribeToProgress ends that observer's subscription.
 * ExecuteRemainingCommandsAsync takes the same operation as ExecuteAsync. QueryAsync links the
 * result type to the query through IQuery<TResult>, and its token is optional.
 */
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using System;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Provisioning.Commands.Progress;
using Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Engines
{
    public interface IAsyncProvisioningOperationsProvider
    {
        IDisposable SubscribeToProgress(IObserver<ProvisioningEngineProgressInfo> observer);

        Task ExecuteAsync(ProvisioningOperation operation, CancellationToken cancellationToken);

        Task ExecuteRemainingCommandsAsync(ProvisioningOperation operation, CancellationToken cancellationToken);

        Task<TResult> QueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken = default)
            where TQuery : IQuery<TResult>;
    }
}
