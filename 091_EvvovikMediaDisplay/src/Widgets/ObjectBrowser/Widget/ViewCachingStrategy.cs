/*
 * Caches one object browser view per media workspace, so returning to a workspace reuses the view
 * built for it. GetViewForCurrentContext looks up the current session's workspace, builds a view
 * and view model on a miss, and stores it. A patient registration change clears the whole cache,
 * with the handler requested on the UI thread.
 */
namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts.Events;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;


    public class ViewCachingStrategy
    {
        public ViewCachingStrategy(IOwsEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, IUIDispatcherContext uiDispatcher)
        {
            _eventAggregator = eventAggregator;
            _mediaSessionManager = mediaSessionManager;
            _uiDispatcher = uiDispatcher;
            _views = new List<ViewCacheElement>();

            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnActiveDocumentChanged, OwsThreadOption.UIThread);
        }

        public IWidgetView GetViewForCurrentContext(ObjectBrowserWidget widget)
        {
            // This is null when there is no current media session or the session has no current
            // workspace.
            var workSpace = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace;
            
            var el = _views.FirstOrDefault(viewCacheElement => viewCacheElement.WorkspaceModel == workSpace);

            var view = el?.View;

            // A miss builds a new view. With no workspace, the view is returned but never cached,
            // so every such call creates a fresh view.
            if (view is null)
            {
                view = new ObjectBrowserWidgetView(new ObjectBrowserWidgetViewModel(widget, _eventAggregator, _mediaSessionManager, _uiDispatcher));

                if (workSpace is not null)
                    _views.Add(new ViewCacheElement(workSpace, view));
            }

            return view;
        }

        private void OnActiveDocumentChanged(PatientRegistrationChangedEventArgs owsValueChangedEventArgs)
        {
            // After this, every workspace gets a newly built view on its next request, so views
            // from the previous patient are not reused.
            _views.Clear();
        }

        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IUIDispatcherContext _uiDispatcher;
        private readonly List<ViewCacheElement> _views;
    }
}
