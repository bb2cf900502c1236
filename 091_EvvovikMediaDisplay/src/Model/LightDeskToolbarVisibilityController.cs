/*
 * Sets up the generic toolbar visibility controller for the light desk by passing
 * ContextCategory.LightDesk to the base. The injected toolbar model, event aggregator and layout
 * manager go to the base unchanged.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common;

namespace Evvovik.MediaDisplay.Model
{
    public class LightDeskToolbarVisibilityController : ToolbarVisibilityController<LightDeskWorkspaceView, IToolbarView>
	{
		public LightDeskToolbarVisibilityController(IToolbarModel toolbarModel, 
			IOwsEventAggregator eventAggregator,
			ILayoutManager layoutManager)
			: base(ContextCategory.LightDesk, toolbarModel, eventAggregator, layoutManager)
		{
		}
	}
}
