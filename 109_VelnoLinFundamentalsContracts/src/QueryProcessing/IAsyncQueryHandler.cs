/*
 * Contract for answering one query type asynchronously, where the query's IQuery constraint fixes
 * the result type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Contracts.QueryProcessing
{
    public interface IAsyncQueryHandler<in TQuery, TResult> where TQuery : IQuery<TResult>
    {
        Task<TResult> HandleAsync(TQuery query, CancellationToken cancellationToken);
    }
}
