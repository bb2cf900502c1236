using System;
using System.Windows;

namespace VelnoLin.Tools.DispatchExtensions
{
    /// <summary>
    /// Runs callbacks on the user interface thread.
    /// </summary>
    public static class ActionDispatchExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> at once when called on the application's user interface
        /// thread (or when there is no application), else queues it on that thread's dispatcher
        /// and returns without waiting.
        /// </summary>
        public static void Dispatch(this Action action)
        {
            if (action == null)
            {
                return;
            }

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
