using System;
using System.Configuration;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Evvovik.Sidexis.Business.Common.Server
{
    /// <summary>
    /// The server's answer to the stations' server check at start: the server is there, and its notifications go over
    /// the message broker its own notification configuration names.
    /// </summary>
    public class ServerAliveService : IServerAliveService
    {
        public bool IsAvailable(out string rabbitMQHostName)
        {
            var section = (NotificationConfigurationSection)ConfigurationManager.GetSection(NotificationConfigurationSection.SectionName);
            rabbitMQHostName = section?.ServerName.Value;
            return true;
        }

        /// <summary>
        /// The stations make no periodic ping of the server.
        /// </summary>
        public bool Ping(string clientId, long prevPingProcessingTime, long deltaTimeInS, out int pingIntervalServerOnline, out int pingIntervalServerOffline, out long serverProcessingTimeInMs, out bool connectionWasLost)
        {
            throw new NotSupportedException("The server answers no periodic ping.");
        }
    }

    /// <summary>
    /// In the service process: the server check served under the name of the stations' proxy.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Service)]
    public class ServerAliveServiceHostBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public const string ServiceName = "serverAliveService";

        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterHost<IServerAliveService, ServerAliveService>(ServiceName);
        }
    }
}
