/*
 * Specializes the media workspace widget collect policy for the light desk workspace model, with
 * no behaviour of its own.
 */
namespace Evvovik.Business.MediaDisplay
{
	#region Using

	using System.Collections.Generic;

	using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
	using VelnoLin.Shell.Widgets.Contracts;
	using VelnoLin.Tools.Extensions.Events.Contracts;

	using Evvovik.Sidexis.Business.Common;
	using Evvovik.Sidexis.Business.Common.Contracts;
	#endregion

	public class LightDeskWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<LightDeskWorkspaceModel>
	{
		#region Construction

		/// <summary>
		/// Each instance builds a new one-item list, so the base receives only the light desk
		/// toolbar registration category; the other services pass through unchanged.
		/// </summary>
		public LightDeskWidgetCollectPolicy(IOwsEventAggregator eventAggregator, IWidgetCatalog widgetCatalog, IMediaSessionManager mediaSessionManager)
			: base(new List<IRegistrationCategory> { ToolbarRegistrationCategory.LightDesk }, eventAggregator, widgetCatalog, mediaSessionManager)
		{
		}
		#endregion
	}
}
