/*
 * Contract for running any query asynchronously; the constraint ties the caller's query type to
 * the named result type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Contracts.QueryProcessing
{
    public interface IAsyncQueryService
    {
        Task<TResult> QueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken) where TQuery : IQuery<TResult>;
    }
}
