/*
 * Opens the executable configuration for client message-broker settings on a task-pool task.
 */
using System;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    /// <summary>
    /// Because of Obsolete, referencing this handler produces a compiler warning whose message
    /// points to prerequisites configuration.
    /// </summary>
    [Obsolete("This is done during Prerequisites configuration!")]
    public class RabbitMqClientConfigurationCommandHandler : IAsyncCommandHandler<RabbitMqClientConfigurationCommand>
    {
        public Task HandleAsync(RabbitMqClientConfigurationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => RabbitMqClientConfigurationOperations.OpenExeConfiguration(command, cancellationToken), cancellationToken);
        }
    }
}
