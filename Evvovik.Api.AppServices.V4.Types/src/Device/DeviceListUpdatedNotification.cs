namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// Sent to the clients when the list of registered V4 devices changed; it carries no data, the
    /// clients fetch the list again.
    /// </summary>
    public class DeviceListUpdatedNotification
    {
    }
}
