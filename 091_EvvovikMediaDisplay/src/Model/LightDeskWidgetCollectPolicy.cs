/*
 * Sets up the media workspace widget collect policy for the light desk model under the LightDesk
 * toolbar category.
 */
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.MediaDisplay.Model
{
    public class LightDeskWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<LightDeskWorkspaceModel>
	{
		public LightDeskWidgetCollectPolicy()
			: base(ToolbarRegistrationCategory.LightDesk)
		{
		}
	}
}
