namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// Reads the system settings for add-ons of the first API version; the second version's service serves it.
    /// </summary>
    public interface ISystemSettingsService : Evvovik.Api.Common.V2.CoreServices.ISystemSettingsService
    {
    }
}
