/*
 * Specializes the generic toolbar visibility controller for the light desk workspace view and
 * toolbar view, adding no behaviour of its own beyond the context category.
 */
namespace Evvovik.Business.MediaDisplay
{
	#region Using

	using VelnoLin.Shell.Contracts.Layout;
	using VelnoLin.Shell.Widgets.Contracts;
	using VelnoLin.Tools.Context;
	using VelnoLin.Tools.Extensions.Events.Contracts;

	using Evvovik.Presentation.MediaDisplay.Contracts;
	using Evvovik.Sidexis.Business.Common;
	#endregion

	public class LightDeskToolbarVisibilityController : ToolbarVisibilityController<ILightDeskWorkspaceView, IToolbarView>
	{
		#region Construction

		/// <summary>
		/// The injected services go to the base unchanged, with ContextCategory.LightDesk placed in
		/// front.
		/// </summary>
		public LightDeskToolbarVisibilityController(IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
			: base(ContextCategory.LightDesk, toolbarModel, eventAggregator, layoutManager)
		{
		}
		#endregion
	}
}
