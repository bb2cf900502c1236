namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Who a notification sent inside a <see cref="NotificationScope"/> is meant for.
    /// <see cref="None"/> means the notification is not sent at all.
    /// </summary>
    public enum NotificationScopeSelection
    {
        None = 0,
        GlobalScope,
        GlobalInstance,
        ApplicationGlobal,
        ThisDevice,
        ThisExceptSender,
        TypeScope,
        SpecifiedWhitelistUncastScope,
    }
}
