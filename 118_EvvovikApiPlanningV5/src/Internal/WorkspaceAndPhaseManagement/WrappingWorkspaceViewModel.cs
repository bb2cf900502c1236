namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement;

using VelnoLin.Presentation.Common;

/// <summary>
/// Provides the binding context for the <see cref="WrappingWorkspaceView"/>.
/// </summary>
internal class WrappingWorkspaceViewModel : ViewModelBase<WrappingWorkspaceModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WrappingWorkspaceViewModel"/> class.
    /// </summary>
    public WrappingWorkspaceViewModel()
    {
    }
}
