/*
 * Pairs a workspace model with a widget view. Both are set only in the constructor and cannot be
 * changed from outside.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
	public class ViewCacheElement
	{
		public ViewCacheElement(ILightDeskWorkspaceModel workspaceModel, IWidgetView view)
		{
			WorkspaceModel = workspaceModel;
			View = view;
		}

		public ILightDeskWorkspaceModel WorkspaceModel { get; private set; }
		public IWidgetView View { get; private set; }
	}
}
