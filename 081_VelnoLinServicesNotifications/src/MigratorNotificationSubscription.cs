/*
 * Subscribes on behalf of a migrator: it reports its type, category and patient filters like other
 * subscriptions, and on delivery converts the message through the IMigrator before passing it back
 * to NotificationRegistry.ProcessMessage for normal dispatch.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
namespace VelnoLin.Services.Notifications;
internal class MigratorNotificationSubscription(NotificationContext context, Type notificationType, IEnumerable<string> categories, bool forAllCategories, Guid? patientGuid, NotificationRegistry notificationRegistry, IMigrator migrator) : NotificationSubscription(context, patientGuid)
{
    private readonly Type _notificationType = notificationType;
    private readonly bool _forAllCategories = forAllCategories;
    private readonly List<string> _categories = categories.ToList();
    private readonly Guid? _patientGuid = patientGuid;
    private readonly IMigrator _migrator = migrator;
    private readonly NotificationRegistry _notificationRegistry = notificationRegistry;
    internal override Type Type => _notificationType;
    internal override bool ForAllCategories => _forAllCategories;
    /// <summary>
    /// Acts only for its own notification type; it then sets allCategories or appends its
    /// categories, and sets allPatients when no patient Guid is held or adds that Guid. Flags are
    /// only ever set to true, so results from several subscriptions merge.
    /// </summary>
    internal override void GetSubscriptionParameters(NotificationContext context, Type notificationType, List<string> subscribedCategories, ref bool allCategories, List<Guid> subscribedPatientGuids, ref bool allPatients)
    {
        if (notificationType != Type)
        {
            return;
        }
        if (ForAllCategories)
        {
            allCategories = true;
        }
        else
        {
            subscribedCategories.AddRange(_categories);
        }
        if (!_patientGuid.HasValue)
        {
            allPatients = true;
        }
        else
        {
            subscribedPatientGuids.Add(_patientGuid.Value);
        }
    }
    internal override void Invoke(object sender, string? category, INotification message, Guid? trackingId, string? clientIdSender)
    {
        var convertedMessage = _migrator.Convert(message);
        // Sender, category, tracking id and client id pass through unchanged; only the message is
        // replaced.
        _notificationRegistry.ProcessMessage(sender, category, convertedMessage, trackingId, clientIdSender);
    }
    /// <summary>
    /// Returns the internal list itself, so a caller that edits it changes this subscription's
    /// categories.
    /// </summary>
    internal override List<string> GetCategories()
    {
        return _categories;
    }
}
