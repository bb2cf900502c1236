namespace Evvovik.Api.Common.V1.Settings
{
    /// <summary>
    /// Loads and saves settings for add-ons of the first API version.
    /// </summary>
    public interface ISettingsGateway : Evvovik.Api.Common.V2.Settings.ISettingsGateway
    {
    }
}
