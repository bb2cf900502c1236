namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The channel a notification type belongs to. Crud/CRUD and Info/Infos name the same channel; the system
    /// health notifications (SystemHealth, subscribed as Production) travel on the info channel, the lock notifications
    /// (Theatre) on the locks channel.
    /// </summary>
    public enum NotificationContext
    {
        Default = 0,
        UseCase,
        Crud,
        CRUD = Crud,
        Locks,
        Theatre = Locks,
        Info,
        Infos = Info,
        Production = Info,
        SystemHealth = Info,
        Reliable,
        Tracking,
        Categorical,
        CategoricalWithData,
        Custom,
        Application,
        ClientDispatch,
        ServerDispatch,
        ImageViewer,
        Otto,
        User,
        Patient,
        Ping,
        LOCAL_CLIENT,
        ALL_INSTANCES,
    }
}
