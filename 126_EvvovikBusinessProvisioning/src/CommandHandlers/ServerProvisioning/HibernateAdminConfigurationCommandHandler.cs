/*
 * Writes the connection string for the admin configuration through
 * HibernateConfigurationOperations on a worker task. A token cancelled before the task starts
 * skips the work, and errors fault the returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class HibernateAdminConfigurationCommandHandler : IAsyncCommandHandler<HibernateAdminConfigurationCommand>
    {
        public Task HandleAsync(HibernateAdminConfigurationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                HibernateConfigurationOperations.WriteConnectionString(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
