using System.Threading;
using System.Threading.Tasks;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.Models
{
    /// <summary>
    /// Reads the system information of the client machine.
    /// </summary>
    public interface IClientSystemHealthModel
    {
        /// <summary>
        /// Machine, operating system, culture and startup durations of the client.
        /// </summary>
        Task<ClientSystemInformation> GetSystemInformationAsync(CancellationToken cancellationToken);

        /// <summary>
        /// The last Windows update of the client (only <see cref="ClientSystemInformation.OsLastUpdate"/> is set).
        /// </summary>
        Task<ClientSystemInformation> GetWinUpdatesInformationAsync(CancellationToken cancellationToken);
    }
}
