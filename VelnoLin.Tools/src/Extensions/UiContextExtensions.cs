using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Moves an async method onto the user interface thread.
    /// </summary>
    public static class UiContextExtensions
    {
        /// <summary>
        /// Awaiting the result continues on the application's user interface thread: at once when
        /// already there (or when there is no application), else queued on its dispatcher.
        /// </summary>
        public static UiContextAwaitable EnsureUiContext(this object source)
        {
            return new UiContextAwaitable(Application.Current?.Dispatcher);
        }
    }

    /// <summary>
    /// The awaitable of <see cref="UiContextExtensions.EnsureUiContext"/>.
    /// </summary>
    public readonly struct UiContextAwaitable : INotifyCompletion
    {
        private readonly Dispatcher _dispatcher;

        public UiContextAwaitable(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public UiContextAwaitable GetAwaiter() => this;

        public bool IsCompleted => _dispatcher == null || _dispatcher.CheckAccess();

        public void OnCompleted(Action continuation)
        {
            if (_dispatcher == null)
                continuation();
            else
                _dispatcher.BeginInvoke(continuation);
        }

        public void GetResult()
        {
        }
    }
}
