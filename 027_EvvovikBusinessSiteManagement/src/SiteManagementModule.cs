using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using System;
using Evvovik.Business.SiteManagement.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Business.SiteManagement
{
    /// <summary>
    /// Represents the base implementation of a user interface module Interface.
    /// </summary>
    [OwsModuleAttribute(ModuleName = "Business.SiteManagement", LoadOrder = 100000, IsLegacy = false)]
    public class SiteManagementModule : OwsModuleBase
    {
        private ISection _generalSection;

        #region OnPreInitialization METHODS

        /// <summary>
        /// Called before <see cref="OwsModuleBase.OnInitialization"/> to register dependencies to the container.
        /// </summary>
        /// <param name="container">The container used to register dependencies.</param>
        public override void OnPreInitialization(IOwsContainer container)
        {
            // not used
        }

        #endregion OnPreInitialization METHODS

        #region OnInitialization METHODS

        /// <summary>
        /// Called after <see cref="OwsModuleBase.OnPreInitialization"/> to register dependencies to the container.
        /// </summary>
        /// <param name="container">The container used to register dependencies.</param>
        public override void OnInitialization(IOwsContainer container)
        {
            var settingsManager = container.Resolve<ISettingsManager>();
            // Uses the same key and order hint as LanguageSettingsConfigModel so both refer to the
            // one "General" section.
            _generalSection = settingsManager.CreateSection("UiWorkspaceSelect_General", BasicResources.GeneralSettings, BasicResources.GeneralSettings,
                new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconSettings.png"), 1);
            // The settings manager is only needed to create the section, so it is released from
            // the container here.
            container.Teardown(settingsManager);

            // The section instance is passed directly while the other parameters are resolved by
            // type, because ISection is not itself registered.
            container.RegisterSingletonInstance<ISiteSettingsConfigModel, SiteSettingsConfigModel>(new OwsInjectionConstructor(_generalSection, typeof(ILayoutManager), typeof(ISiteManager), typeof(IOwsEventAggregator)));

            container.RegisterSingletonInstance<IUserSettingsConfigModel, UserSettingsConfigModel>(new OwsInjectionConstructor(_generalSection,typeof(ILayoutManager), typeof(ISiteManager),
                typeof(VelnoLin.Business.UserManagement.Contracts.IUserManager), typeof(VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator)));

            // No injection constructor: all parameters are resolved from the container, and this
            // model creates the section itself.
            container.RegisterSingletonInstance<ILanguageSettingsConfigModel, LanguageSettingsConfigModel>();
        }

        #endregion OnInitialization METHODS

        #region OnStartUp METHODS

        /// <summary>
        /// Called when the module starts up.
        /// </summary>
        /// <param name="container">The container used to register dependencies.</param>
        public override void OnStartUp(IOwsContainer container)
        {
            // trigger instantiation of models
            container.Resolve<ILanguageSettingsConfigModel>();
            // Resolving the singletons runs their constructors, which is what adds the categories;
            // without these calls no settings page would appear.
            container.Resolve<ISiteSettingsConfigModel>();
            container.Resolve<IUserSettingsConfigModel>();
        }

        #endregion OnStartUp METHODS
    }
}
