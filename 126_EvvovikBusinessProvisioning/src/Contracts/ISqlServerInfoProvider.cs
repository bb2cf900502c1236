/*
 * Returns an integer SQL Server version asynchronously, with cancellation supported through the
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.Contracts
{
    public interface ISqlServerInfoProvider
    {
        Task<int> GetInternalSqlServerVersionAsync(CancellationToken cancellationToken);
    }
}
