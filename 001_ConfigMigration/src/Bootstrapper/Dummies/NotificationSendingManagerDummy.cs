/*
 * Pairs with NotificationManagerDummy: the base NotificationSendingManager receives that dummy
 * manager, and the GetConnector override returns null instead of a sending connector.
 */
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.InternalContracts;

namespace ConfigMigration.Bootstrapper.Dummies;

public class NotificationSendingManagerDummy : NotificationSendingManager
{
    public NotificationSendingManagerDummy(NotificationManagerDummy notificationManager)
        : base(notificationManager)
    {

    }

    protected override ISendingConnector GetConnector()
    {
        return null;
    }
}
