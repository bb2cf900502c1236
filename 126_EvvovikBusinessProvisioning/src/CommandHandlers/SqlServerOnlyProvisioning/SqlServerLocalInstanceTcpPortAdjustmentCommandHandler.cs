/*
 * Adjusts the TCP port of a local SQL Server instance by running the port-adjustment operation
 * with the command on a background task. There is no logging or error handling here, so exceptions
 * fault the returned task.
 */
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class SqlServerLocalInstanceTcpPortAdjustmentCommandHandler : IAsyncCommandHandler<SqlServerLocalInstanceTcpPortAdjustmentCommand>
	{
		public Task HandleAsync(
			SqlServerLocalInstanceTcpPortAdjustmentCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(
				() => LocalSqlServerInstanceTcpPortAdjustmentOperations.AdjustSqlServerInstanceTcpPort(command, cancellationToken),
				cancellationToken);
		}
	}
}
