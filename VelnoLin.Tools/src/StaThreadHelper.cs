using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Runs work that needs the single-threaded apartment (WPF imaging, rendering, COM) from any
    /// thread: on the calling thread when it is an STA thread, else on a new STA thread that the
    /// caller waits for. An exception of the work is thrown again to the caller.
    /// </summary>
    public static class StaThreadHelper
    {
        public static void StaInvoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            StaInvoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T StaInvoke<T>(Func<T> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return func();
            }

            T result = default(T);
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            thread.Join();

            error?.Throw();
            return result;
        }
    }
}
