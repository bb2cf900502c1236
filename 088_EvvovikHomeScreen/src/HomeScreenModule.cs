/*
 * Module entry that the modular host loads with load order 1. Before initialization it registers
 * the home-screen model, views and view models and the reminder types in the container. At startup
 * it makes sure the needed reminders exist and then starts the bridge that passes on reminder
 * events.
 */
using Evvovik.HomeScreen.Resources.Properties;
using Evvovik.HomeScreen.Reminder;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using System;

namespace Evvovik.HomeScreen
{
    [OwsModule(ModuleName = "Evvovik.HomeScreen", LoadOrder = 1, IsLegacy = false)]
    public class HomeScreenModule : OwsModuleBase
    {
        public override Uri ModuleResourceDictionaryUri
        {
            // Pack URI of the module's XAML resource dictionary, built again on each access.
            get { return new Uri("pack://application:,,,/Evvovik.HomeScreenModule;component/Resources/ModuleResourceDictionary.xaml"); }
        }

        public override void OnPreInitialization(IOwsContainer container)
        {
            // These are registered with the singleton call, while the views and view models below
            // use the plain Register call.
            container.RegisterSingletonInstance<ReminderConfigurationModel>();
            container.RegisterSingletonInstance<ReminderEventBridge>();
            // The same model class is registered under the workflow-step-context interface here
            // and as its concrete type below.
            container.RegisterSingletonInstance<IHomeWorkflowStepContext, HomeScreenModel>();

            // Modell for Homescreen
            container.RegisterSingletonInstance<HomeScreenModel>();
            container.Register<HomeScreenView>();
            container.Register<HomeScreenViewModel>();

            // Reminders
            container.Register<ReminderConfigurationView>();
            container.Register<ReminderConfigurationViewModel>();
        }

        public override void OnStartUp(IOwsContainer container)
        {
            var reminderService = container.Resolve<ReminderConfigurationModel>();
            // Runs before the event bridge starts, so the reminders added here are in place before
            // updates from other workstations start coming in.
            reminderService.AddNeededRemindersIfNecessary();

            // Other workstations' reminder saves reach the home screen as ReminderUpdatedEvent.
            container.Resolve<ReminderEventBridge>().Start();
        }
    }
}
