/*
 * Pairs a media workspace model with a widget view. Both are set once in the constructor and
 * exposed read-only, so an instance never changes after creation.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class ViewCacheElement
    {
        private readonly IMediaWorkspaceModel _workspaceModel;
        private readonly IWidgetView _view;

        public ViewCacheElement(IMediaWorkspaceModel workspaceModel, IWidgetView view)
        {
            _workspaceModel = workspaceModel;
            _view = view;
        }

        public IMediaWorkspaceModel WorkspaceModel => _workspaceModel;
        public IWidgetView View => _view;
    }
}
