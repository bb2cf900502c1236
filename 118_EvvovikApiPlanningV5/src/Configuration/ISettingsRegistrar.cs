namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// Adds an extension's settings section with its categories to the program's settings.
    /// </summary>
    public interface ISettingsRegistrar
    {
        void Register(SettingsSectionConfiguration settingsSectionConfiguration);
    }
}
