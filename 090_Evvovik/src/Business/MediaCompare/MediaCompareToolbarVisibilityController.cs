/*
 * Ties the shared toolbar visibility logic to the media compare view by handing the MediaCompare
 * context category to the generic base controller, along with the injected toolbar model, event
 * aggregator and layout manager.
 */
using Evvovik.Presentation.MediaCompare;
using Evvovik.Sidexis.Business.Common;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Presentation.Common;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareToolbarVisibilityController : ToolbarVisibilityController<MediaCompareView, IToolbarView>
    {
        public MediaCompareToolbarVisibilityController(IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
            : base(ContextCategory.MediaCompare, toolbarModel , eventAggregator, layoutManager)
        {
        }
    }
}
