namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// The system settings as add-ons of the first API version see them.
    /// </summary>
    public interface ISystemSettings : Evvovik.Api.Common.V2.CoreServices.ISystemSettings
    {
    }
}
