/*
 * Reinstalls a Windows service through WindowsServiceOperations.ReInstallWindowsService on a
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
    public class ReinstallWindowsServiceCommandHandler : IAsyncCommandHandler<ReinstallWindowsServiceCommand>
    {
        public Task HandleAsync(ReinstallWindowsServiceCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                WindowsServiceOperations.ReInstallWindowsService(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
