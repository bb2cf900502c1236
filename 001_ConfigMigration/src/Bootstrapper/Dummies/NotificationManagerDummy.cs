/*
 * Subclasses NotificationManager, passing the registry and logger straight to the base
 * constructor, while the GetConnector override returns null instead of a connector.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.InternalContracts;

namespace ConfigMigration.Bootstrapper.Dummies;

public class NotificationManagerDummy : NotificationManager
{
    public NotificationManagerDummy(NotificationRegistry registry, ILoggerService loggerService)
        : base(registry, loggerService)
    {
    }

    protected override IConnector GetConnector()
    {
        return null;
    }
}
