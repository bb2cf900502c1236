namespace Evvovik.Api.Common.V1.Settings
{
    /// <summary>
    /// Registers settings pages of add-ons of the first API version.
    /// </summary>
    public interface ISettingsRegistrar : Evvovik.Api.Common.V2.Settings.ISettingsRegistrar
    {
    }
}
