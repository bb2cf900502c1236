/*
 * Answers ping notifications by sending each received ping back to its sender. The constructor
 * subscribes to PingNotification through the receiving manager and keeps the subscription.
 * OnPingNotificationReceived publishes the same payload as a reliable notification through the
 * sending manager. Dispose ends the subscription.
 */
using System;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Services.Notifications.Contract;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ServerModule;

/// <summary>
/// A responder for the <see cref="PingNotification"/>.
/// </summary>
public class PingNotificationResponder : IDisposable
{
    private readonly INotificationSendingManager _notificationSendingManager;
    private readonly INotificationReceivingManager _notificationReceivingManager;
    /// <summary>
    /// Holds the subscription from construction until Dispose, then null.
    /// </summary>
    private NotificationSubscriptionResponse? _subscription;

    /// <summary>
    /// A responder for the <see cref="PingNotification"/>.
    /// </summary>
    public PingNotificationResponder(INotificationReceivingManager notificationReceivingManager, INotificationSendingManager notificationSendingManager)
    {
        _notificationReceivingManager = notificationReceivingManager;
        _notificationSendingManager = notificationSendingManager;
        _subscription = _notificationReceivingManager.SubscribeToNotificationType(new ReliableNotificationSubscriptionRequest<PingNotification>(OnPingNotificationReceived));
    }

    /// <inheritdoc />
    public void Dispose()
    {
        if (_subscription != null)
            _notificationReceivingManager.UnsubscribeFromNotificationType(_subscription);
        // Clearing the field makes later Dispose calls skip the unsubscribe.
        _subscription = null;
    }

    private void OnPingNotificationReceived(object sender, NotificationEventArgs<PingNotification, string> args)
    {
        // The publish runs inside a scope built from this device and the incoming tracking id; the
        // scope closes when the method returns.
        using var scope = new NotificationScope(NotificationScopeSelection.ThisDevice, args.TrackingId, typeof(PingNotification));
        // Sends the received DTO back unchanged, addressed to the machine named as its sender.
        _notificationSendingManager.PublishNotification(new PublishReliableNotificationRequest(args.NotificationDto.MachineNameSender, args.NotificationDto));
    }
}
