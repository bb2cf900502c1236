using System.Windows;
using System.Windows.Threading;

namespace VelnoLin.Tools.Extensions.Threading
{
    /// <summary>
    /// Gives the dispatcher of the UI thread.
    /// </summary>
    public static class DispatcherProvider
    {
        /// <summary>
        /// The dispatcher of the running WPF application; without one, the dispatcher of the calling thread.
        /// </summary>
        public static Dispatcher GetDispatcher()
        {
            return Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }
    }
}
