/*
 * Controls toolbar visibility for the 3D imaging workspace view by configuring the shared
 * ToolbarVisibilityController base with the Nucleus context category, the toolbar model, event
 * aggregator and layout manager; it adds no behaviour of its own.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common;
using VelnoLin.Tools.Context;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DToolbarVisibilityController : ToolbarVisibilityController<IImaging3DWorkspaceView, IToolbarView>
    {
        #region construction

        public Imaging3DToolbarVisibilityController(
            IToolbarModel toolbarModel,
            IOwsEventAggregator eventAggregator,
            ILayoutManager layoutManager)
            : base(ContextCategory.Nucleus, toolbarModel, eventAggregator, layoutManager)
        {
        }

        #endregion
    }
}
