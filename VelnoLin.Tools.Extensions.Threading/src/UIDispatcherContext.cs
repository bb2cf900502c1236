using System;
using System.Windows;
using System.Windows.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Tools.Extensions.Threading
{
    /// <summary>
    /// <see cref="IUIDispatcherContext"/> over a WPF dispatcher: the application's dispatcher, or the given one.
    /// </summary>
    public class UIDispatcherContext : IUIDispatcherContext
    {
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Uses the dispatcher of the running WPF application; without one, the dispatcher of the calling thread.
        /// </summary>
        public UIDispatcherContext()
            : this(GetApplicationDispatcher() ?? Dispatcher.CurrentDispatcher)
        {
        }

        /// <summary>
        /// Not public, so a container always builds the context through the parameterless constructor; use
        /// <see cref="ForDispatcher"/> for a given dispatcher.
        /// </summary>
        protected UIDispatcherContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        public static UIDispatcherContext ForDispatcher(Dispatcher dispatcher)
        {
            return new UIDispatcherContext(dispatcher);
        }

        public bool IsDispatchRequired => !_dispatcher.CheckAccess();

        public void Invoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (IsDispatchRequired)
            {
                _dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public void BeginInvoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Processes the dispatcher's pending work (down to background priority) before returning; on another thread
        /// it waits until the UI thread has done so.
        /// </summary>
        public void ForceApplicationEvents()
        {
            if (IsDispatchRequired)
            {
                _dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Background);
                return;
            }

            var frame = new DispatcherFrame();
            _dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        private static Dispatcher GetApplicationDispatcher()
        {
            try
            {
                return GetWpfApplicationDispatcher();
            }
            catch (System.IO.FileNotFoundException)
            {
                // A process without WPF (the server under Mono) has no application.
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Dispatcher GetWpfApplicationDispatcher()
        {
            return Application.Current?.Dispatcher;
        }
    }
}
