/*
 * Adjusts SQL Server logins by returning the task of
 * SqlServerLoginAdjustmentOperations.AdjustSqlServerLoginsAsync directly. No worker task is
 * started, and the token goes only to the operation.
 */
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class SqlServerLoginAdjustmentCommandHandler : IAsyncCommandHandler<SqlServerLoginAdjustmentCommand>
    {
        public Task HandleAsync(SqlServerLoginAdjustmentCommand command, CancellationToken cancellationToken)
        {
            return SqlServerLoginAdjustmentOperations.AdjustSqlServerLoginsAsync(command, cancellationToken);
        }
    }
}
