/*
 * Registers the reminder configuration model and the home screen model as singletons before
 * initialization. At start-up it makes sure the built-in reminders exist in the stored
 * configuration.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.HomeScreen
{
    [OwsModule(ModuleName = "Business.HomeScreen", LoadOrder = 1, IsLegacy = false)]
    public class HomeScreenModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IReminderConfigurationModel, ReminderConfigurationModel>();
            // HomeScreenModel is registered under each of its two interfaces by separate calls.
            container.RegisterSingletonInstance<IHomeWorkflowStepContext, HomeScreenModel>();
            container.RegisterSingletonInstance<IHomeScreen, HomeScreenModel>();
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Resolving the reminder model here runs its constructor, which loads the stored
            // reminders, so the list is populated before missing entries are added.
            container.Resolve<IReminderConfigurationModel>().AddNeededRemindersIfNecessary();
        }
    }
}
