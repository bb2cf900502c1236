namespace VelnoLin.Services.ReadWriteLockService.Common
{
    /// <summary>
    /// The operations a lock client carries out at the lock service.
    /// </summary>
    public enum LockOperation
    {
        Acquire,
        Release
    }
}
