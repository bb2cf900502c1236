/*
 * Hands the SQL Server sa login adjustment command to a SqlServerSaLoginAdjustmentManager, which
 * the handler creates once with the injected console logger. HandleAsync returns the manager's
 * task directly and starts no task of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Managers;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class ServerSaDbLoginAdjustmentCommandHandler : IAsyncCommandHandler<ServerSaDbLoginAdjustmentCommand>
    {
        private readonly SqlServerSaLoginAdjustmentManager _loginAdjustmentManager;
        public ServerSaDbLoginAdjustmentCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            // The null check sits inside the constructor argument, so a null logger throws before
            // the manager is created.
            _loginAdjustmentManager = new SqlServerSaLoginAdjustmentManager(logger ?? throw new ArgumentNullException(nameof(logger)));
        }

        public Task HandleAsync(ServerSaDbLoginAdjustmentCommand command, CancellationToken cancellationToken)
        {
            // Whether any adjustment happens is decided inside the manager. This handler adds no
            // checks, logging or cancellation handling of its own.
            return _loginAdjustmentManager.AdjustSqlServerSaLoginIfRequired(command, cancellationToken);
        }
    }
}
