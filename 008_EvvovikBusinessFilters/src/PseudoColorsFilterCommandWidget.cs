/*
 * Toggles the frame's ApplyPseudoColors flag instead of adding a filter. The widget listens to
 * PropertyChanged on whichever frame is its current context. When that flag changes, it refreshes
 * its checked state and its command, so the button tracks changes made elsewhere as well as its
 * own.
 */
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
    /// <inheritdoc />
    public sealed class PseudoColorsFilterCommandWidget : ToggleCommandWidgetModelBase<IMediaFrameModel>
    {
        #region Constructors

        public PseudoColorsFilterCommandWidget(WidgetCategoryModel categoryModel)
            : base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddPseudoColor, categoryModel)
        {
        }

        #endregion Constructors

        #region Implementation of IToggleWidgetViewModel

        /// <summary>
        /// Reads false when there is no context.
        /// </summary>
        public override bool IsChecked => Context?.ApplyPseudoColors ?? false;

        #endregion Implementation of IToggleWidgetViewModel

        #region Overrides of ICommandWidgetModel<in IMediaFrameModel>

        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            // Checks context for null before reading Filters, unlike the other filter widgets.
            return base.IsReadyForContext(context) && context?.Filters != null;
        }

        /// <summary>
        /// Moves the subscription from the old frame to the new one. Only the current frame drives
        /// updates, and the old frame no longer holds a reference to this widget through the
        /// handler.
        /// </summary>
        protected override void ContextChanged(IMediaFrameModel oldValue, IMediaFrameModel newValue)
        {
            base.ContextChanged(oldValue, newValue);
            if (oldValue != null)
                oldValue.PropertyChanged -= HandlePropertyChanged;

            if (newValue != null)
                newValue.PropertyChanged += HandlePropertyChanged;
        }

        /// <inheritdoc />
        protected override bool CanExecuteCommand()
        {
            // Disabled for volume projections. Otherwise an empty sequence is passed to CanAdd,
            // since toggling adds no filter.
            return !(Context is IMediaFrameVolProjection) && Context.CanAdd(Enumerable.Empty<VelnoLin.Business.MediaManagement.Contracts.Filters.IOwsViewFilter>());
        }

        /// <inheritdoc />
        protected override void ExecuteCommand()
        {
            // Only flips the flag; the visible state is updated by HandlePropertyChanged when the
            // frame raises the change.
            Context.ApplyPseudoColors = !Context.ApplyPseudoColors;
        }
        #endregion Overrides of ICommandWidgetModel<in IMediaFrameModel>

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Null event args yield a null name, which does not match, so the event is ignored.
            if ("ApplyPseudoColors" != propertyChangedEventArgs?.PropertyName)
                return;

            RaisePropertyChanged(() => IsChecked);
            // Re-evaluates the command, so enablement follows the new state.
            UpdateWidgetCommand?.Invoke();
        }
    }
}
