/*
 * An empty view model that ties the wrapping view to its workspace model.
 */
using VelnoLin.Presentation.Common;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
  internal class WrappingWorkspaceViewModel : ViewModelBase<WrappingWorkspaceModel>
  {
  }
}
