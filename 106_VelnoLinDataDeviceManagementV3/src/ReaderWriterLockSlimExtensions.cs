using System;
using System.Threading;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Runs an action under the read or the write lock, released when it ends (also when it throws).
    /// </summary>
    internal static class ReaderWriterLockSlimExtensions
    {
        /// <summary>
        /// With the default no-recursion policy, calling Write from inside a Read action throws
        /// LockRecursionException, because a read lock cannot be upgraded.
        /// </summary>
        public static T Read<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> action)
        {
            // The lock is entered before the try, so if entering throws, nothing tries to exit a
            // lock that was never taken.
            readerWriterLock.EnterReadLock();
            try
            {
                return action();
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }

        public static T Write<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> action)
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                return action();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        public static void Write(this ReaderWriterLockSlim readerWriterLock, Action action)
        {
            // This wraps the action as a Func so that one locking path serves both overloads. The
            // returned true is discarded.
            readerWriterLock.Write(() =>
            {
                action();
                return true;
            });
        }
    }
}
