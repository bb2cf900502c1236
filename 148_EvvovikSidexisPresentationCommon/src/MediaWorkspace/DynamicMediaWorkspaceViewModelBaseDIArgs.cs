/*
 * Groups the dependencies handed to DynamicMediaWorkspaceViewModelBase: the base layer's own
 * argument bundle plus the view-change menu helper and the manipulation manager, each exposed as a
 * read-only property.
 */
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public partial class DynamicMediaWorkspaceViewModelBaseDIArgs
    {
        /// <summary>
        /// Argument bundle for the SidexisMediaWorkspaceViewModelBase layer, kept as one object.
        /// </summary>
        private readonly SidexisMediaWorkspaceViewModelBaseDIArgs baseArgs;
        private readonly ChangeViewContextMenuHelper changeViewContextMenuHelper;
        private readonly IMediaFrameManipulationManager manipulationManager;
        
        public SidexisMediaWorkspaceViewModelBaseDIArgs BaseArgs { get { return baseArgs; } }
        public ChangeViewContextMenuHelper ChangeViewContextMenuHelper { get { return changeViewContextMenuHelper; } }
        public IMediaFrameManipulationManager ManipulationManager { get { return manipulationManager; } }
    }
}
