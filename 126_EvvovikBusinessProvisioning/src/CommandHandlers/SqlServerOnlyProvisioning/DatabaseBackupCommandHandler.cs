/*
 * Backs up the database for a DatabaseBackupCommand by handing the command and the token to the
 * static DatabaseBackupOperations.Backup on a task started with Task.Factory.StartNew; the handler
 * keeps no state.
 */
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
    public class DatabaseBackupCommandHandler : IAsyncCommandHandler<DatabaseBackupCommand>
    {
        public Task HandleAsync(DatabaseBackupCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => DatabaseBackupOperations.Backup(command, cancellationToken), cancellationToken);
        }
    }
}
