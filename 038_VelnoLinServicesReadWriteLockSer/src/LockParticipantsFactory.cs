namespace VelnoLin.Services.ReadWriteLockService
{
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;

    /// <summary>
    /// Provides functionality for the creation of new lock participants (managers and services).
    /// </summary>
    public static class LockParticipantsFactory
    {
        /// <summary>
        /// The relative default address of the services (suffixed to the base address before the actual service address suffix).
        /// </summary>
        public static string DefaultRelativeServiceAddress { get; } = "ReadWriteLockService";

        /// <summary>
        /// The default service ping period (in seconds).
        /// </summary>
        public static int DefaultServicePingPeriod { get; } = 0;

        /// <summary>
        /// The default manager ping period (in seconds).
        /// </summary>
        public static int DefaultManagerPingPeriod { get; } = 90;

        /// <summary>
        /// Creates a new lock service with default settings and without logging.
        /// </summary>
        /// <returns>
        /// A new service instance.
        /// </returns>
        public static ILockService CreateLockService()
        {
            // Logging is disabled by passing a null logger service.
            return CreateLockService(null);
        }

        /// <summary>
        /// Creates a new lock service with a dedicated logging service instance.
        /// </summary>
        /// <param name="loggerService">
        /// The logging service that is to be used for creating a dedicated logger instance.
        /// May also be null, disabling logging of any kind.
        /// </param>
        /// <returns>
        /// A new service instance.
        /// </returns>
        public static ILockService CreateLockService(ILoggerService loggerService)
        {
            // The empty name counts as unset. When it reaches the LockLogic constructor, a default
            // name is generated instead.
            return CreateLockService(string.Empty, DefaultServicePingPeriod, loggerService);
        }

        /// <summary>
        /// Creates a new lock service with a dedicated ping period instance (to be used when synchronizing the service).
        /// </summary>
        /// <param name="name">
        /// The name (or ID) this service shall be known as inside the system.
        /// </param>
        /// <param name="pingPeriod">
        /// The period (in seconds) between any two ping attempts towards the synchronized partner.
        /// </param>
        /// <returns>
        /// A new service instance.
        /// </returns>
        public static ILockService CreateLockService(string name, int pingPeriod)
        {
            // This overload has no logging; the null logger service disables it.
            return CreateLockService(name, pingPeriod, null);
        }

        /// <summary>
        /// Creates a new lock service with a dedicated ping period instance (to be used when synchronizing the service).
        /// </summary>
        /// <param name="name">
        /// The name (or ID) this service shall be known as inside the system.
        /// </param>
        /// <param name="pingPeriod">
        /// The period (in seconds) between any two ping attempts towards the synchronized partner.
        /// </param>
        /// <param name="loggerService">
        /// The logging service that is to be used for creating a dedicated logger instance.
        /// May also be null, disabling logging of any kind.
        /// </param>
        /// <returns>
        /// A new service instance.
        /// </returns>
        public static ILockService CreateLockService(string name, int pingPeriod, ILoggerService loggerService)
        {
            // Each call creates a separate service instance. Nothing is cached or shared between
            // calls.
            return new LockService(name, pingPeriod, loggerService);
        }

        /// <summary>
        /// Creates a new lock manager for the given service with default settings and without logging.
        /// </summary>
        public static ILockManager CreateLockManager(ILockService service)
        {
            // The manager gets default settings and a null logger service, which disables logging.
            return CreateLockManager(service, null);
        }

        /// <summary>
        /// Creates a new lock manager for the given service with a dedicated logging service instance.
        /// </summary>
        public static ILockManager CreateLockManager(ILockService service, ILoggerService loggerService)
        {
            // The empty name is replaced by a generated unique client name. The default ping
            // period is 90 seconds, unlike the service default of 0.
            return CreateLockManager(service, string.Empty, DefaultManagerPingPeriod, loggerService);
        }

        /// <summary>
        /// Creates a new lock manager for the given service with a dedicated name and ping period.
        /// </summary>
        public static ILockManager CreateLockManager(ILockService service, string name, int pingPeriod)
        {
            // This overload has no logging; the null logger service disables it.
            return CreateLockManager(service, name, pingPeriod, null);
        }

        /// <summary>
        /// Creates a new lock manager for the given service with a dedicated name, ping period and logging service instance.
        /// </summary>
        public static ILockManager CreateLockManager(ILockService service, string name, int pingPeriod, ILoggerService loggerService)
        {
            // A null service makes the LockManager constructor throw ArgumentNullException. A ping
            // period at or below 0 means the connection is not verified until the service is
            // actually used.
            return new LockManager(service, name, pingPeriod, loggerService);
        }
    }
}
