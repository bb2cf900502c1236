using Evvovik.SystemHealth.ServerModule.Model;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.SystemHealth.ServerModule
{
    /// <summary>
    /// The system health's server side, loaded only in the server role: the monitor that checks the server's health every
    /// poll cycle and reports it to the stations, and the responder that answers the stations' pings.
    /// </summary>
    [OwsModule(ModuleName = "Evvovik.SystemHealth.ServerModule", IncludeInRoles = "Server")]
    public class SystemHealthServerModule : OwsModuleBase
    {
        private ServerSystemHealthMonitor _monitor;
        private PingNotificationResponder _pingResponder;

        public override void OnPreInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<ServerSystemHealthMonitor>();
            container.RegisterSingletonInstance<PingNotificationResponder>();
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            // The responder subscribes to the pings; their type is registered with the notification services first.
            container.Resolve<INotificationManager>().RegisterNotificationType(typeof(PingNotification));
            _pingResponder = container.Resolve<PingNotificationResponder>();
            _monitor = container.Resolve<ServerSystemHealthMonitor>();
            _monitor.Start();
        }

        public override void OnShutdown()
        {
            _monitor?.Dispose();
            _pingResponder?.Dispose();
        }
    }
}
