/*
 * Runs the WrapAndGo setup command through the shared MSI runner on a task-pool task; the command
 * type carries Setup in its name rather than Msi.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class RunWrapAndGoMsiCommandHandler : IAsyncCommandHandler<RunWrapAndGoSetupCommand>
    {
        public Task HandleAsync(RunWrapAndGoSetupCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => RunMsiOperations.RunMsi(command, cancellationToken), cancellationToken);
        }
    }
}
