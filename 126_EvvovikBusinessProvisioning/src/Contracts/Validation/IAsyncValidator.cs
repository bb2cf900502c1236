/*
 * Runs one asynchronous validation and returns its outcome as a string; it can be cancelled
 * through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.Contracts.Validation
{
    public interface IAsyncValidator
    {
        Task<string> ValidateAsync(CancellationToken cancellationToken);
    }
}
