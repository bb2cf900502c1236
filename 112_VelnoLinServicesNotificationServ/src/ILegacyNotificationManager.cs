/*
 * Contract for passing in string notifications and collecting string notifications per client
 * Guid.
 */
namespace VelnoLin.Services.NotificationService.Contracts
{
    using System;
    using System.Collections.Generic;

    public interface ILegacyNotificationManager
    {
        void Inform(string notificationDto);
        IEnumerable<string> CollectNotificationsForClient(Guid clientId);
    }
}
