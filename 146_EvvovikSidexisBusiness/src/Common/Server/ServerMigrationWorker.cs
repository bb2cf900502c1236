using System;
using System.Threading.Tasks;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Server;

namespace Evvovik.Sidexis.Business.Common.Server
{
    /// <summary>
    /// Runs the migrations the server's API facades register (the add-ons' metadata migrations): the synchronous pass at
    /// once, during the server's start, the asynchronous pass afterwards on a worker thread, where a failure is logged.
    /// </summary>
    public class ServerMigrationWorker : IServerMigrationWorker
    {
        private readonly ILogger _logger;

        public ServerMigrationWorker(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public void RegisterMigration(Action migrateSync, Action migrateAsync)
        {
            if (migrateSync == null) throw new ArgumentNullException(nameof(migrateSync));
            if (migrateAsync == null) throw new ArgumentNullException(nameof(migrateAsync));

            migrateSync();
            Task.Run(() =>
            {
                try
                {
                    migrateAsync();
                }
                catch (Exception e)
                {
                    _logger.Error("The asynchronous server migration failed.", e);
                }
            });
        }
    }

    /// <summary>
    /// In the service process: the one migration worker of the server.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Service)]
    public class ServerMigrationWorkerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IServerMigrationWorker, ServerMigrationWorker>();
        }
    }
}
