/*
 * Registers the options manager's services and notification infrastructure in a container, then
 * starts them. ConfigureContainer maps contracts to implementations. InitializeComponents starts
 * the business event bridge, then blocks while the notification managers are initialized in a
 * fixed order: sending manager, notification manager, receiving manager. An
 * InvalidOperationException during that sequence is logged and swallowed; any other exception is
 * logged and rethrown.
 */
using System;
using System.Threading.Tasks;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using SIDEXISNG.OptMan.SpecialNames;
using Evvovik.OptionsManager.Contracts;
using Evvovik.SidexisXGStub.RenbeDex;
using Evvovik.SidexisXGStub.RenbeDex.Contracts;

namespace SIDEXISNG.OptMan
{
	public class BootstrapperOptionsManagerConfiguration : OwsBootstrapperConfigurationBase
	{
		public override void ConfigureContainer(IOwsContainer container)
		{
			container.Register<IMediaShare, MediaShare>();
			container.Register<ISecureMediaShare, SecureMediaShare>();
			container.Register<MediaShareResolver>();
			container.RegisterSingletonInstance<ISidexisXGLegacySettings, SidexisXGLegacySettings>();
			container.Register<SpecialNameRepository>();
			container.Register<SpecialActionRepository>();
			container.Register<FileSystemFacade>();
			container.Register<PrinterFactory>();
			container.Register<SpecialNameHandler>();
			// Pins the OptionsManager constructor the class factory uses (file system facade,
			// special-name handler, logger service), so the container does not pick the empty one.
			container.Register<IOptionsManager, OptionsManager>(new OwsInjectionConstructor(typeof(FileSystemFacade), typeof(SpecialNameHandler), typeof(ILoggerService)));
			container.Register<OptionsManager3GClassFactory>();
			container.Register<OutProcComServer>();
			// The notification contracts go through RegisterSingletonInstance, and
			// InitializeNotificationManagersAsync later resolves these same contracts to
			// initialize them.
			container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();
			container.RegisterSingletonInstance<INotificationManager, RabbitMqNotificationManager>();
			container.RegisterSingletonInstance<INotificationSendingManager, RabbitMqNotificationSendingManager>();
			container.RegisterSingletonInstance<INotificationReceivingManager, RabbitMqNotificationReceivingManager>();

			container.RegisterSingletonInstance<VelnoLin.Business.Model.Contracts.EventBridge.IBusinessEventBridge, VelnoLin.Business.Model.EventBridge.BusinessEventBridge>();
		}

		public override void InitializeComponents(IOwsContainer container)
		{
			// The business event bridge is started before the notification managers are
			// initialized.
			container.Resolve<VelnoLin.Business.Model.Contracts.EventBridge.IBusinessEventBridge>().Start();

			// Runs the async initialization on the thread pool and blocks until it finishes, so
			// InitializeComponents returns only after the notification managers are set up or have
			// failed.
			Task.Run(async () =>
			{
				await InitializeNotificationManagersAsync(container).ConfigureAwait(false);
			}).WaitAndUnwrapException();
		}

		private async Task InitializeNotificationManagersAsync(IOwsContainer container)
		{
			var logger = container.Resolve<ILoggerService>().GetLogger(GetType());

			var notificationManager = container.Resolve<INotificationManager>();
			var eventBridge = container.Resolve<INotificationSendingManager>();
			var receivingEventBridge = container.Resolve<INotificationReceivingManager>();

			try
			{
				// The sending manager is initialized synchronously and first; the two async
				// initializations follow one after another, each awaited before the next starts.
				eventBridge.Initialize();

				var initializeTask = notificationManager.InitializeAsync();
				await initializeTask.ConfigureAwait(false);

				var startTask = receivingEventBridge.InitializeAsync();
				await startTask.ConfigureAwait(false);
			}
			catch (InvalidOperationException e)
			{
				logger.Error(e);
			}
			catch (Exception e)
			{
				logger.Error(e);
				// Other failures propagate through the blocking wait in InitializeComponents.
				throw;
			}
		}
	}
}
