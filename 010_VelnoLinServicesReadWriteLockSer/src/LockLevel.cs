namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The level of a lock, in rising strength: a higher level satisfies a request for a lower
    /// one. Read locks of several owners may stand together; any level above
    /// <see cref="Read"/> excludes every lock of other owners on the same instance.
    /// </summary>
    public enum LockLevel
    {
        None,
        Read,
        Write,
        ReadWrite,

        /// <summary>
        /// Name of <see cref="Read"/> used by some callers (shared read lock, e.g. on patients read together).
        /// </summary>
        Medium = Read,

        /// <summary>
        /// Name of <see cref="Write"/> used by some callers (write lock held while saving).
        /// </summary>
        Synchronized = Write,

        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (the instance is in use by a writer).
        /// </summary>
        InUseByWriter = ReadWrite,

        /// <summary>
        /// A lock that keeps one entity (e.g. a medium being changed) to its owner alone.
        /// </summary>
        Entity = Write,

        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (the strongest lock, exclusive to its owner).
        /// </summary>
        Exclusive = ReadWrite,

        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (a lock exclusive to its owner across the application, e.g. while an exposure series is resumed).
        /// </summary>
        Application = ReadWrite,
        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (exclusive to its owner, not passed on to other stations).
        /// </summary>
        ExclusiveNoDistribute = ReadWrite,
        /// <summary>
        /// Name of <see cref="Read"/> used by some callers (a lock that marks an object as in use by its owner, e.g. a
        /// finding being edited, with the lock type telling what for; read locks of others on it stay possible).
        /// </summary>
        Associated = Read,

        /// <summary>
        /// Name of <see cref="Write"/> used by some callers (a write lock).
        /// </summary>
        WriteLock = Write,

        /// <summary>
        /// Name of <see cref="Write"/> used by some callers (the write lock held while a medium is saved).
        /// </summary>
        Save = Write,

        /// <summary>
        /// Name of <see cref="Read"/> used by some callers (a read lock).
        /// </summary>
        ReadLock = Read,

        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (exclusive to its owner while the object is deleted).
        /// </summary>
        DeleteLock = ReadWrite,

        /// <summary>
        /// Name of <see cref="Write"/> used by some callers (a lock on a model being changed).
        /// </summary>
        Model = Write,

        /// <summary>
        /// Name of <see cref="Write"/> used by some callers (a write lock taken on this machine while a tool changes media).
        /// </summary>
        LocalMachine = Write,

        /// <summary>
        /// Name of <see cref="ReadWrite"/> used by some callers (a lock exclusive to its owner across machines).
        /// </summary>
        Machine = ReadWrite,

        /// <summary>
        /// Name of <see cref="Read"/> used by some callers (held within the process while a tool's result is in use).
        /// </summary>
        InProcess = Read
    }
}
