/*
 * Handles the legacy configuration file command by running the operation's internal routine on a
 * task-pool task, with the command and token passed straight through.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class LegacyConfigurationFileCommandHandler : IAsyncCommandHandler<LegacyConfigurationFileCommand>
    {
        public Task HandleAsync(LegacyConfigurationFileCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => LegacyConfigurationFileOperations.ExecuteInternal(command, cancellationToken), cancellationToken); 
        }
    }
}
