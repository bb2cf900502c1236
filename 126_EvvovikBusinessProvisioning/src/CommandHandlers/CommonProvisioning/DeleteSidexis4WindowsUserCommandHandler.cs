/*
 * Removes a local Windows user by name on a worker task. A user that cannot be found counts as
 * already removed, and the command then succeeds without doing anything.
 */
using System.DirectoryServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.CommonProvisioning
{
    public class DeleteSidexis4WindowsUserCommandHandler : IAsyncCommandHandler<DeleteSidexis4WindowsUserCommand>
    {
        public Task HandleAsync(DeleteSidexis4WindowsUserCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                DeleteSidexis4WindowsUser(command, cancellationToken);
            }, cancellationToken);
        }

        private void DeleteSidexis4WindowsUser(DeleteSidexis4WindowsUserCommand command, CancellationToken cancellationToken)
        {
            // This is the only cancellation point; once the lookup finishes, deletion goes ahead
            // whatever the token says.
            cancellationToken.ThrowIfCancellationRequested();
            DirectoryEntry windowsUser = WindowsUserManager.GetLocalWindowsUserOrDefault(command.UserName);
            if (windowsUser == null)
            {
                return;
            }
            WindowsUserManager.DeleteLocalWindowsUser(windowsUser);
        }
    }
}
