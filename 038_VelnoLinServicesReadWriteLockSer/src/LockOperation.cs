namespace VelnoLin.Services.ReadWriteLockService
{
    /// <summary>
    /// Defines the available operations for the lock logic.
    /// </summary>
    public enum LockOperation
    {
        /// <summary>
        /// Signals that the logic call is intended to acquire a registered lock.
        /// </summary>
        Acquisition,

        /// <summary>
        /// Signals that the logic call is intended to release an acquired lock.
        /// </summary>
        Release
    }
}
