using System.ComponentModel;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation
{
    /// <summary>
    /// The main workflow phases shown in the phase bar and the command that activates one of them.
    /// </summary>
    public interface IPhaseBarViewModel : IViewModel<IMainWorkflowPhaseModel>
    {
        ICommand ActivatePhaseCommand { get; }

        ICollectionView MainPhases { get; }
    }
}
