using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Environment.Contracts
{
    /// <summary>
    /// Tells which server the data services run on.
    /// </summary>
    public interface IEnvironmentInformationService
    {
        /// <summary>
        /// The identifier of the server.
        /// </summary>
        Task<Guid> GetServerIdAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The target (name or address) of the server.
        /// </summary>
        Task<string> GetServerTargetAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The unique identifier of the server as text.
        /// </summary>
        Task<string> GetServerUidAsync(CancellationToken cancellationToken = default);

        Guid GetServerId();

        string GetServerTarget();

        string GetServerUid();
    }
}
