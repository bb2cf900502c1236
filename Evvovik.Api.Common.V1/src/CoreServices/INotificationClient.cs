namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// Sends and receives notifications for add-ons of the first API version.
    /// </summary>
    public interface INotificationClient : Evvovik.Api.Common.V2.CoreServices.INotificationClient
    {
    }
}
