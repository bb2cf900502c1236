/*
 * Runs the setup package for this command through the same shared MSI runner that
 * RunWrapAndGoMsiCommandHandler uses, on a task-pool task.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class RunDicomRmSetupCommandHandler : IAsyncCommandHandler<RunDicomRmSetupCommand>
    {
        public Task HandleAsync(RunDicomRmSetupCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => RunMsiOperations.RunMsi(command, cancellationToken), cancellationToken);
        }
    }
}
