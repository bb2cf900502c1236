using System.Runtime.CompilerServices;
using System.Windows;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Shell
{
    /// <summary>
    /// Closes the application when it is asked to (<see cref="ShellEvents.AppCloseRequest"/>, published by the close
    /// workflow's step and by the licence check's refusal): the WPF application shuts down on the UI thread, whichever
    /// thread published the request.
    /// </summary>
    public class AppCloseRequestHandler
    {
        private readonly IUIDispatcherContext _dispatcherContext;

        public AppCloseRequestHandler(IOwsEventAggregator eventAggregator, IUIDispatcherContext dispatcherContext)
        {
            _dispatcherContext = dispatcherContext;
            eventAggregator.GetEvent<ShellEvents.AppCloseRequest>().Subscribe(OnAppCloseRequest, OwsThreadOption.PublisherThread, true);
        }

        private void OnAppCloseRequest(AppCloseEventPayload payload)
        {
            _dispatcherContext.BeginInvoke(ShutdownApplication);
        }

        // Apart from the handler, so that the handler needs no WPF type until the shutdown runs.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownApplication()
        {
            Application.Current?.Shutdown();
        }
    }
}
