/*
 * Passes the command and its token to HibernateConfigurationOperations.WriteConnectionString
 * inside a task started by Task.Factory.StartNew. Any exception from the write faults the returned
 * task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class HibernateUserConfigurationCommandHandler : IAsyncCommandHandler<HibernateUserConfigurationCommand>
    {
        public Task HandleAsync(HibernateUserConfigurationCommand command, CancellationToken cancellationToken)
        {
            // If the token is already cancelled when the task would start, the task is cancelled
            // and no connection string is written.
            return Task.Factory.StartNew(() =>
            {
                HibernateConfigurationOperations.WriteConnectionString(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
