/*
 * Adds sharpening by appending an unsharp filter built from default parameters. The widget is
 * ready only when the frame has a Filters collection. Enablement asks CanAdd about one new filter,
 * and execution adds a second, separately built one.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public class SharpenCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public SharpenCommandWidget(WidgetCategoryModel category) : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddSharpen, category)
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
            // The one-element list is copied once more before it is passed on, so exactly one
            // filter is still added.
            Context.Add(new List<IOwsViewFilter>(new List<IOwsViewFilter> {CreateFilter()}));
        }

        private static IOwsViewFilter CreateFilter()
        {
            return new UnsharpFilter(new UnsharpFilterParameters());
        }

        #endregion Implementation of ICommandWidgetModel<in IMediaFrameModel>
    }
}
