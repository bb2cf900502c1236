#pragma warning disable IDE0070 // simplify System.Text using
#pragma warning disable CA1416 // IOS/Android warnings
namespace VelnoLin.Data.Notifications.Dto.Legacy.AppServices.V5
{
    /// <summary>
    /// Device list update message - requests a refresh
    /// </summary>
    public class DeviceListUpdatedNotification
    {
    }
}
#pragma warning restore CA1416 // IOS/Android warnings
#pragma warning restore IDE0070 // simplify System.Text using
