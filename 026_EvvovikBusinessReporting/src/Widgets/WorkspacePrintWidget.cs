/*
 * A command widget bound to a media workspace. Its command is executable only when a workspace
 * context is set and holds at least one media frame; a missing or empty workspace leaves it
 * disabled.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using System.Linq;

namespace Evvovik.Business.Reporting.Widgets
{
    public class WorkspacePrintWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
    {
        public WorkspacePrintWidget(string id, WidgetCategoryModel category): base (id, category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            var workspace = Context;
            if (workspace == null)
            {
                return false;
            }
            return workspace.MediaFrames.Any();
        }

        protected override void ExecuteCommand()
        {
        }
    }
}
