namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Adds an extension's settings section with its categories to the program's settings.
    /// </summary>
    public interface ISettingsRegistrar
    {
        void Register(SettingsSectionConfiguration settingsSectionConfiguration);
    }
}
