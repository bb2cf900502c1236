using System;

#pragma warning disable IDE0070 // simplify System.Text using
#pragma warning disable CA1416 // IOS/Android warnings
namespace VelnoLin.Data.Notifications.Dto.Legacy
{
    /// <summary>
    /// Server notification indicating that a license info is updated
    /// </summary>
    [Serializable()]
    public class LicenseInfoUpdatedNotification
    {
        /// <summary>
        /// Client to notify
        /// </summary>
        public Guid ClientGuid { get; }
    }
}
#pragma warning restore CA1416 // IOS/Android warnings
#pragma warning restore IDE0070 // simplify System.Text using
