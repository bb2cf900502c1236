/*
 * Binds the generic toolbar visibility logic to the compare view and toolbar view types and to the
 * ImageViewingCompare context category. The constructor only forwards its dependencies to the base
 * class together with that fixed category, and all behaviour comes from the base class.
 */
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.MediaCompare
{
	public class MediaCompareToolbarVisibilityController : ToolbarVisibilityController<IMediaCompareView, IToolbarView>
	{
		public MediaCompareToolbarVisibilityController( IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager )
			 : base( ContextCategory.ImageViewingCompare, toolbarModel, eventAggregator, layoutManager )
		{

		}
	}
}
