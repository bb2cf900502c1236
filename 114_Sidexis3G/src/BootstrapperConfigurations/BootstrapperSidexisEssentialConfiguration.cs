/*
 * Extends the essential bootstrapper setup with a client proxy for the server-alive service and
 * singleton registrations for the notification registry and the RabbitMQ-based notification,
 * sending and receiving managers. ConfigureContainer runs the base registrations first and then
 * these five private registration helpers in turn. InitializeComponents resolves the server-alive
 * proxy and the logger from the container, so it relies on those registrations being in place, and
 * runs a server connection check before the base initialization.
 */
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.Provisioning;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Sidexis3G.BootstrapperConfigurations
{
	public class BootstrapperSidexisEssentialConfiguration : BootstrapperEssentialConfiguration
	{
		public override void ConfigureContainer(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			base.ConfigureContainer(container);
			this.RegisterServerAliveProxy(container);
			this.RegisterNotificationRegistry(container);
			this.RegisterNotificationManager(container);
			this.RegisterNotificationSendingManager(container);
			this.RegisterNotificationReceivingManager(container);
		}
		
		public override void InitializeComponents(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			IServerAliveService serverAliveService = container.Resolve<IServerAliveService>();
			VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService = container.Resolve<VelnoLin.Fundamentals.Logging.Contracts.ILoggerService>();
			// The connection check runs before base initialization, with the fixed arguments 5 and
			// 5000 passed to TryServerConnect.
			new ServerConnectionChecker().TryServerConnect(loggerService, serverAliveService, 5, 5000);
			base.InitializeComponents(container);
		}

		private void RegisterServerAliveProxy(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			// The proxy is registered under the name "serverAliveService" with null as the second
			// argument, and InitializeComponents resolves it through IServerAliveService.
			container.RegisterClientProxy<IServerAliveService>("serverAliveService", null);
		}

		private void RegisterNotificationRegistry(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			// A single shared NotificationRegistry serves every resolution. The empty
			// OwsInjectionMember array adds no extra injection members, as in the three
			// registrations below.
			container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterNotificationManager(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.RegisterSingletonInstance<INotificationManager, RabbitMqNotificationManager>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterNotificationSendingManager(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.RegisterSingletonInstance<INotificationSendingManager, RabbitMqNotificationSendingManager>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterNotificationReceivingManager(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.RegisterSingletonInstance<INotificationReceivingManager, RabbitMqNotificationReceivingManager>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}
	}
}
