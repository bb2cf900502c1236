/*
 * Command widget that puts a media frame's filter chain back to its default, registered under the
 * view-filter reset widget id. It is enabled only when a context frame is set and that frame
 * reports its filter chain differs from the default, and executing it asks the frame to restore
 * the default chain.
 */
namespace Evvovik.Business.Filters
{
    #region Using Directives

    using VelnoLin.Shell.Widgets.CommandWidgets;
    using VelnoLin.Business.MediaManagement.Contracts.Filters;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

    #endregion

    /// <inheritdoc cref="CommandWidgetModelBase" />
    public class ResetFilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        /// <inheritdoc />
        public ResetFilterCommandWidget(VelnoLin.Shell.Widgets.Contracts.WidgetCategoryModel category)
            : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_Reset, category)
        {
        }

        #region Methods

        /// <inheritdoc />
        protected override bool CanExecuteCommand()
        { 
            // The && short-circuit keeps the cast from running on a null context; a context that
            // does not implement IFilterHost makes the cast throw InvalidCastException.
            return base.Context != null && ((IFilterHost)base.Context).FilterChainDiffersFromDefault;
        }

        /// <inheritdoc />
        protected override void ExecuteCommand()
        {
            base.Context.SetFilterChainToDefault();
        }

        #endregion
    }
}
