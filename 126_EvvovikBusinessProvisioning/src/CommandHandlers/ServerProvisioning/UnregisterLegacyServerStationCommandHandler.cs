/*
 * Unregisters a legacy server station through UnregisterLegacyStationOperations on a worker task.
 * A token cancelled before the task starts skips the work, and errors from the operation fault the
 * returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class UnregisterLegacyServerStationCommandHandler : IAsyncCommandHandler<UnregisterLegacyServerStationCommand>
    {
        public Task HandleAsync(UnregisterLegacyServerStationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                UnregisterLegacyStationOperations.UnregisterLegacyStation(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
