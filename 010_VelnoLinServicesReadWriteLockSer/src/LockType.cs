namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The kind of object or use a lock stands for; carried with the lock, it does not change
    /// which locks exclude each other.
    /// </summary>
    public enum LockType
    {
        None,
        Read,
        Write,
        Shared,
        Otl,

        /// <summary>The owner changes the object and no one else may use it meanwhile.</summary>
        Exclusive,

        /// <summary>Name of <see cref="Write"/> used by some callers (the lock this client holds while it edits the object).</summary>
        OwnByCurrentClient = Write
    }
}
