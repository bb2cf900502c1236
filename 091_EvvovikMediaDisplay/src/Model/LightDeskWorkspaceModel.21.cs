using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay.Model
{
	public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
	{
	}
}
