/*
 * Imports demo data through ImportDemoDataOperations on a worker task. A token cancelled before
 * the task starts skips the work, and errors fault the returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class ImportDemoDataCommandHandler : IAsyncCommandHandler<ImportDemoDataCommand>
    {
        public Task HandleAsync(ImportDemoDataCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                ImportDemoDataOperations.ImportDemoData(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
