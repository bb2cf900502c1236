/*
 * Adds a low-pass filter to the current media frame's filter chain from the toolbar. The widget is
 * ready only when the frame has a Filters collection. Enablement asks the frame's CanAdd about a
 * newly built filter, and execution adds a different new instance.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public class LowpassFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public LowpassFilterCommandWidget(WidgetCategoryModel category)
            : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddLowpass, category)
        {
        }

        #endregion Constructors

        #region Implementation of ICommandWidgetModel<in IMediaFrameModel>

        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            return base.IsReadyForContext(context) && context.Filters != null;
        }

        protected override bool CanExecuteCommand()
        {
            // Builds a new filter only for the check; it is never added.
            return Context.CanAdd(new List<IOwsViewFilter> {CreateFilter()});
        }

        protected override void ExecuteCommand()
        {
            // The one-element list is copied into a second list before it is passed on, so the
            // frame still receives exactly one new low-pass filter.
            Context.Add(new List<IOwsViewFilter>(new List<IOwsViewFilter> {CreateFilter()}));
        }

        private static IOwsViewFilter CreateFilter()
        {
            return new LowPassFilter();
        }

        #endregion Implementation of ICommandWidgetModel<in IMediaFrameModel>
    }
}
