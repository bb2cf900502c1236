/*
 * Contract exposing a client Guid and accepting any object as a notification.
 */
namespace VelnoLin.Services.NotificationService.Contracts
{
    using System;

    public interface INotificationSender
    {
        Guid ClientGuid { get; }
        void Inform(object notification);
    }
}
