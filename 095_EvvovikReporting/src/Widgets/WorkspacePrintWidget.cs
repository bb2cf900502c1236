using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Shell.Widgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;

namespace Evvovik.Reporting.Widgets
{
    /// <summary>
    /// Command widget bound to the media workspace; availability depends only on the workspace
    /// context and its frames.
    /// </summary>
    public class WorkspacePrintWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
    {
        /// <summary>
        /// Erstellt ein neues <see cref="WorkspacePrintWidget" />.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="category">Die Widgetkategorie dieses Widgets.</param>
        public WorkspacePrintWidget(string id, WidgetCategoryModel category)
            : base(id, category)
        {
            
        }

        /// <summary>
        /// Checks if the required preconditions for executing the commend are successfully fulfilled.
        /// </summary>
        /// <returns>
        /// True if the conditions are all fulfilled.
        /// </returns>
        protected override bool CanExecuteCommand()
        {
            var mediaWorkspaceModel = Context;
            // Without a workspace context the command stays unavailable instead of failing.
            if (mediaWorkspaceModel == null) return false;

            // Printing requires at least one frame; an empty workspace disables the command.
            return mediaWorkspaceModel.MediaFrames.Any();
        }



        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void ExecuteCommand()
        {
            
        }
    }
}
