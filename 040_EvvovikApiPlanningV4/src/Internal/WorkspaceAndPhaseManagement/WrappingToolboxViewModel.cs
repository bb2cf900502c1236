namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement;

using VelnoLin.Presentation.Common;

internal class WrappingToolboxViewModel : ViewModelBase<WrappingWorkspaceModel>
{
    /// <summary>
    /// Parameterless constructor; it sets up nothing beyond the base class.
    /// </summary>
    public WrappingToolboxViewModel()
    {
    }
}
