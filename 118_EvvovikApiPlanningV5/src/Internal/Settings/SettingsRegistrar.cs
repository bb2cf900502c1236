/*
 * Registers one settings section from its configuration with the settings manager, then adds a
 * category to it for each configured category. Each category's content wraps that category's
 * configuration together with the settings gateway.
 */
namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    using System;
    using VelnoLin.Shell.Contracts.Settings;
    using Configuration;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.Settings;
    
    internal class SettingsRegistrar : ISettingsRegistrar
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ISettingsGateway _settingsGateway;
        
        public SettingsRegistrar(ISettingsManager settingsManager, ISettingsGateway settingsGateway)
        {
            _settingsGateway = settingsGateway;
            _settingsManager = settingsManager;
        }
        
        public void Register(SettingsSectionConfiguration settingsSectionConfiguration)
        {
            Assertion.NotNull((object)settingsSectionConfiguration, () => settingsSectionConfiguration);
            // The display name is passed twice. IconResourceKey must be an absolute URI string, or
            // the Uri constructor throws UriFormatException before anything is created.
            ISection section = _settingsManager.CreateSection(settingsSectionConfiguration.Key.ToString("D"), settingsSectionConfiguration.DisplayName, settingsSectionConfiguration.DisplayName, new Uri(settingsSectionConfiguration.IconResourceKey), settingsSectionConfiguration.OrderHint);
            foreach (var settingsCategoryConfiguration in settingsSectionConfiguration.Categories)
            {
                // The cast throws InvalidCastException if the gateway does not also implement
                // ISettingsService.
                WrappingSettingsContent content = new WrappingSettingsContent(settingsCategoryConfiguration, (ISettingsService)_settingsGateway);
                // The content goes in the station slot when Scope is Station and in the user slot
                // when Scope is User. Any other scope leaves both slots null.
                section.AddCategory(settingsCategoryConfiguration.SettingsKey, settingsCategoryConfiguration.DisplayName, settingsCategoryConfiguration.OrderHint, settingsCategoryConfiguration.Scope == SettingsScope.Station ? content : null, settingsCategoryConfiguration.Scope == SettingsScope.User ? content : null, null, false);
            }
        }
    }
}
