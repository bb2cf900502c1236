using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Runs an async method synchronously. The call is started on a thread-pool thread, so the
    /// blocking wait never holds a synchronization context that the method's continuations need
    /// (no deadlock on a UI or ASP.NET thread), and a failure reaches the caller as its own
    /// exception, not wrapped in an <see cref="AggregateException"/>.
    /// </summary>
    public static class AsyncExtensions
    {
        public static void CallSynchronous(this Func<CancellationToken, Task> asyncCall, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            Task.Run(() => asyncCall(cancellationToken)).WaitAndUnwrapException();
        }

        public static TResult CallSynchronous<TResult>(this Func<CancellationToken, Task<TResult>> asyncCall, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            return Task.Run(() => asyncCall(cancellationToken)).WaitAndUnwrapException();
        }

        public static void CallSynchronous<T1>(this Func<T1, CancellationToken, Task> asyncCall, T1 arg1, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            Task.Run(() => asyncCall(arg1, cancellationToken)).WaitAndUnwrapException();
        }

        public static TResult CallSynchronous<T1, TResult>(this Func<T1, CancellationToken, Task<TResult>> asyncCall, T1 arg1, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            return Task.Run(() => asyncCall(arg1, cancellationToken)).WaitAndUnwrapException();
        }

        public static TResult CallSynchronous<T1, T2, TResult>(this Func<T1, T2, CancellationToken, Task<TResult>> asyncCall, T1 arg1, T2 arg2, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            return Task.Run(() => asyncCall(arg1, arg2, cancellationToken)).WaitAndUnwrapException();
        }

        public static TResult CallSynchronous<T1, T2, T3, TResult>(this Func<T1, T2, T3, CancellationToken, Task<TResult>> asyncCall, T1 arg1, T2 arg2, T3 arg3, CancellationToken cancellationToken = default)
        {
            Check(asyncCall);
            return Task.Run(() => asyncCall(arg1, arg2, arg3, cancellationToken)).WaitAndUnwrapException();
        }

        private static void Check(Delegate asyncCall)
        {
            if (asyncCall == null)
            {
                throw new ArgumentNullException(nameof(asyncCall));
            }
        }
    }
}
