/*
 * Creates an ODBC data source on a task-pool task. This handler has no logger, so results show
 * only as the task completing or faulting.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class OdbcDataSourceCommandHandler : IAsyncCommandHandler<OdbcDataSourceCommand>
    {
        public Task HandleAsync(OdbcDataSourceCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => OdbcDatasourceOperations.CreateDataSource(command, cancellationToken), cancellationToken);
        }
    }
}
