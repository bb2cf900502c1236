namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Whether a settings category holds settings of the station or of the user.
    /// </summary>
    public enum SettingsScope
    {
        Station,
        User
    }
}
