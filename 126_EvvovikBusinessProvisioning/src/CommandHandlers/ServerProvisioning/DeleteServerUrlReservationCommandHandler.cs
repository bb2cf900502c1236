/*
 * Deletes server URL reservations through UrlReservationOperations.DeleteUrlReservations on a
 * worker task. A token cancelled before the task starts skips the work, and errors fault the
 * returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class DeleteServerUrlReservationCommandHandler : IAsyncCommandHandler<DeleteServerUrlReservationCommand>
    {
        public Task HandleAsync(DeleteServerUrlReservationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                UrlReservationOperations.DeleteUrlReservations(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
