/*
 * Registers the site, user and language settings models as container singletons and builds them at
 * startup so they attach to one shared general settings section. Initialization creates that
 * section once, keeps it in a field and passes it as a fixed constructor argument to every
 * registration, with the remaining constructor parameters resolved by type. Startup then resolves
 * each model to construct it.
 */
using System;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.SiteManagement
{
    [OwsModule(ModuleName = "Evvovik.SiteManagement", IsLegacy = false, LoadOrder = 10, DependsOn = new[] { "Business.Sidexis3GApp", "SettingsExplorer" })]
    public class SiteManagementModule : OwsModuleBase
    {
        private ISection _generalSection;

        public override Uri ModuleResourceDictionaryUri => new Uri("pack://application:,,,/Evvovik.SiteManagementModule;component/Resources/ModuleResourceDictionary.xaml");

        public override void OnInitialization(IOwsContainer container)
        {
            ISettingsManager settingsManager = container.Resolve<ISettingsManager>();
            _generalSection = settingsManager.CreateSection("UiWorkspaceSelect_General", $"{VelnoLin.Resources.Properties.BasicResources.GeneralSettings}", $"{VelnoLin.Resources.Properties.BasicResources.GeneralSettings}", new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconSettings.png"), 1);
            container.Teardown(settingsManager);

            // Registered as a singleton, each model is built at most once per container, so its
            // category is added only once.
            container.RegisterSingletonInstance<SiteSettingsConfigModel>(new OwsInjectionConstructor(_generalSection, typeof(ISiteManager), typeof(IOwsEventAggregator)));
            container.RegisterSingletonInstance<UserSettingsConfigModel>(new OwsInjectionConstructor(_generalSection, typeof(ISiteManager), typeof(IUserManager), typeof(IOwsEventAggregator), typeof(INotificationSendingManager)));
            container.RegisterSingletonInstance<LanguageSettingsConfigModel>(new OwsInjectionConstructor(_generalSection));
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Resolving constructs each model; the language model's constructor is where its
            // category is added to the general section, so the results need not be kept.
            container.Resolve<LanguageSettingsConfigModel>();
            container.Resolve<SiteSettingsConfigModel>();
            container.Resolve<UserSettingsConfigModel>();
        }
    }
}
