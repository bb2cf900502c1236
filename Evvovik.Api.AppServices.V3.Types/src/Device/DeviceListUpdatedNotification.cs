namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// Sent to the clients when the list of registered V3 devices changed; it carries no data, the
    /// clients fetch the list again.
    /// </summary>
    public class DeviceListUpdatedNotification
    {
    }
}
