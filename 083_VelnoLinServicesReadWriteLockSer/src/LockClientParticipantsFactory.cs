using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Client
{
    /// <summary>
    /// A factory to create objects of the <see cref="LockClientParticipantsFactory"/>.
    /// </summary>
    public abstract class LockClientParticipantsFactory
    {
        /// <summary>
        /// The default relative URI for the lock service.
        /// </summary>
        public static string DefaultRelativeServiceAddress { get; } = "ReadWriteLockService";

        /// <summary>
        /// Create a readWriteLock service.
        /// </summary>
        /// <param name="service">The lock service that is provided to the <see cref="LockManager"/>. Can not be null.</param>
        public static ILockManager CreateLockManager(ILockService service) =>
            CreateLockManager(service, null, null, null);

        /// <summary>
        /// Create a readWriteLock service.
        /// <param name="service">The lock service that is provided to the <see cref="LockManager"/>. Can not be null.</param>
        /// <param name="loggerService">An optional <see cref="ILoggerService"/> that is used by the <see cref="LockManager"/>.</param>
        /// <param name="notificationManager">An optional <see cref="INotificationManager"/> that is used by the <see cref="LockManager"/>.</param>
        /// <param name="notificationReceiver">An optional <see cref="INotificationReceivingManager"/> that is used by the <see cref="LockManager"/>.</param>
        /// </summary>
        public static ILockManager CreateLockManager(ILockService service, ILoggerService loggerService,
            INotificationManager notificationManager, INotificationReceivingManager notificationReceiver) =>
            new LockManager(service, loggerService, notificationManager, notificationReceiver);
    }
}
