/*
 * Restores the current media frame's filter chain to its default state. The command is enabled
 * only when a frame is present and its chain differs from the default.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public class ResetFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public ResetFilterCommandWidget(WidgetCategoryModel category) : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_Reset, category)
        {
        }

        #endregion Constructors

        #region ICommandWidget

        protected override bool CanExecuteCommand()
        {
            // The null check comes first, so a missing frame disables the command instead of
            // throwing.
            return Context != null && Context.FilterChainDiffersFromDefault;
        }

        protected override void ExecuteCommand()
        {
            // No null check here; this relies on CanExecuteCommand having ruled out a missing
            // context.
            Context.SetFilterChainToDefault();
        }

        #endregion Implementation of ICommandWidget
    }
}
