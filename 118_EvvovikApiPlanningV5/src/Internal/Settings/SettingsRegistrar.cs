namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    using System;
    using VelnoLin.Shell.Contracts.Settings;
    using Configuration;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.Settings;
    
    /// <summary>
    /// Registers plug-in settings with the host dialog: one section per configuration, one category
    /// per entry in its Categories.
    /// </summary>
    internal class SettingsRegistrar : global::Evvovik.Api.Planning.V5.Configuration.ISettingsRegistrar
    {
        private readonly object _settingsManager;
        private readonly object _settingsGateway;
        
        public SettingsRegistrar(global::VelnoLin.Shell.Contracts.Settings.ISettingsManager settingsManager, global::Evvovik.Api.Planning.V5.Runtime.Settings.ISettingsGateway settingsGateway)
        {
            _settingsGateway = settingsGateway;
            _settingsManager = settingsManager;
        }
        
        public void Register(SettingsSectionConfiguration settingsSectionConfiguration)
        {
            // A null configuration fails here, before anything is created in the host.
            global::VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull((object)settingsSectionConfiguration, () => settingsSectionConfiguration);
            // The section key is the configuration's Guid in "D" format, hyphenated without
            // braces. DisplayName is passed twice. The Uri constructor throws if IconResourceKey
            // is not an absolute URI, and no categories are added in that case.
            global::VelnoLin.Shell.Contracts.Settings.ISection section = (global::VelnoLin.Shell.Contracts.Settings.ISection)((global::VelnoLin.Shell.Contracts.Settings.ISettingsManager)_settingsManager).CreateSection(settingsSectionConfiguration.Key.ToString("D"), settingsSectionConfiguration.DisplayName, settingsSectionConfiguration.DisplayName, new global::System.Uri(settingsSectionConfiguration.IconResourceKey), settingsSectionConfiguration.OrderHint);
            foreach (var settingsCategoryConfiguration in settingsSectionConfiguration.Categories)
            {
                // Each category's content is built over the shared settings gateway.
                WrappingSettingsContent content = new WrappingSettingsContent(settingsCategoryConfiguration, (global::Evvovik.Api.Planning.V5.Runtime.Settings.ISettingsService)_settingsGateway);
                ((global::VelnoLin.Shell.Contracts.Settings.ISection)section).AddCategory(settingsCategoryConfiguration.SettingsKey, settingsCategoryConfiguration.DisplayName, settingsCategoryConfiguration.OrderHint, (global::VelnoLin.Shell.Contracts.Settings.IContent)(settingsCategoryConfiguration.Scope == global::Evvovik.Api.Planning.V5.Configuration.SettingsScope.Station ? content : null), (global::VelnoLin.Shell.Contracts.Settings.IContent)(settingsCategoryConfiguration.Scope == global::Evvovik.Api.Planning.V5.Configuration.SettingsScope.User ? content : null), null, false);
            }
        }
    }
}
