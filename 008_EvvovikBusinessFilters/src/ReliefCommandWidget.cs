/*
 * Adds a relief filter to the current media frame's filter chain from the toolbar. The widget is
 * ready only when the frame has a Filters collection. Enablement asks the frame's CanAdd about a
 * newly built filter, and execution adds a separate new relief instance as a one-element list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public class ReliefCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public ReliefCommandWidget(WidgetCategoryModel category) : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddRelief, category)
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
            // The filter built here only serves the CanAdd query and is discarded.
            return Context.CanAdd(new List<IOwsViewFilter> {CreateFilter()});
        }

        protected override void ExecuteCommand()
        {
            Context.Add(new List<IOwsViewFilter> {CreateFilter()});
        }

        private static IOwsViewFilter CreateFilter()
        {
            return new ReliefFilter();
        }

        #endregion Implementation of ICommandWidgetModel<in IMediaFrameModel>
    }
}
