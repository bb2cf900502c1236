using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public partial class DynamicMediaWorkspaceViewModelBaseDIArgs
    {
        /// <summary>
        /// Takes the base view model's arguments and the two services the dynamic workspace adds:
        /// the change-view menu builder and the rotate/mirror manager.
        /// </summary>
        public DynamicMediaWorkspaceViewModelBaseDIArgs(SidexisMediaWorkspaceViewModelBaseDIArgs baseArgs, ChangeViewContextMenuHelper changeViewContextMenuHelper, IMediaFrameManipulationManager manipulationManager)
        {
            this.baseArgs = baseArgs;
            this.changeViewContextMenuHelper = changeViewContextMenuHelper;
            this.manipulationManager = manipulationManager;
        }
    }
}
