/*
 * Adds an inversion filter to the current media frame's filter chain from the toolbar. The widget
 * is ready only when the frame has a Filters collection. It is enabled when the frame's CanAdd
 * accepts a new inversion filter, and running it adds a separate new instance as a one-element
 * list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public class InversionFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public InversionFilterCommandWidget(WidgetCategoryModel category)
            : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddInversion, category)
        {
        }

        #endregion Constructors

        #region Implementation of ICommandWidgetModel<in IMediaFrameModel>

        private static IOwsViewFilter CreateFilter()
        {
            return new InversionFilter();
        }

        /// <summary>
        /// A throwaway filter is built just for this query, so each enablement check gets its own
        /// instance and none of them is added.
        /// </summary>
        protected override bool CanExecuteCommand()
        {
            return Context.CanAdd(new List<IOwsViewFilter> {CreateFilter()});
        }

        protected override void ExecuteCommand()
        {
            Context.Add(new List<IOwsViewFilter> {CreateFilter()});
        }

        /// <summary>
        /// Requires a Filters collection on top of the base readiness check.
        /// </summary>
        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            return base.IsReadyForContext(context) && context.Filters != null;
        }

        #endregion Implementation of ICommandWidgetModel<in IMediaFrameModel>
    }
}
