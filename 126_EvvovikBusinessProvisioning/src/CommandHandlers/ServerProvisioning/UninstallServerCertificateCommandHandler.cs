/*
 * Uninstalls a server certificate through InstallCertificateOperations.UninstallCertificate on a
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
    public class UninstallServerCertificateCommandHandler : IAsyncCommandHandler<UninstallServerCertificateCommand>
    {
        public Task HandleAsync(UninstallServerCertificateCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                InstallCertificateOperations.UninstallCertificate(command, cancellationToken);

            }, cancellationToken);
        }
    }
}
