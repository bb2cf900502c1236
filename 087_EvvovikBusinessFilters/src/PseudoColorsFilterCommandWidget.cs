/*
 * Toggle widget that flips the current frame's ApplyPseudoColors flag instead of adding a filter.
 * It is enabled only for volume-projection frames whose CanAdd accepts an empty filter list. It
 * listens to the frame's PropertyChanged, so a flag change made anywhere refreshes the checked
 * state and the command state.
 */
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// The pseudo color command widget.
	/// </summary>
	public sealed class PseudoColorsFilterCommandWidget : ToggleCommandWidgetModelBase<IMediaFrameModel>
	{
		private readonly IOwsEventAggregator _eventAggregator;

		/// <inheritdoc />
		public PseudoColorsFilterCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddPseudoColor, category) => _eventAggregator = eventAggregator;

		/// <inheritdoc />
		public override bool IsChecked => Context?.ApplyPseudoColors ?? false;

		/// <inheritdoc />
		public override bool IsReadyForContext(IMediaFrameModel? context) => base.IsReadyForContext(context) && context?.Filters != null;

		/// <inheritdoc />
		protected override void ContextChanged(IMediaFrameModel oldValue, IMediaFrameModel newValue)
		{
			// The base update runs first. Then the handler moves from the old frame to the new
			// one, so only the current context triggers refreshes and the old frame's event no
			// longer references this widget.
			base.ContextChanged(oldValue, newValue);

			// The null checks let the context be set from nothing or cleared to nothing.
			if (oldValue != null)
			{
				oldValue.PropertyChanged -= HandlePropertyChanged;
			}

			if (newValue != null)
			{
				newValue.PropertyChanged += HandlePropertyChanged;
			}
		}

		/// <inheritdoc />
		protected override bool CanExecuteCommand() => (Context is IMediaFrameVolProjection && Context!.CanAdd(Enumerable.Empty<IOwsViewFilter>()));

		/// <inheritdoc />
		protected override void ExecuteCommand() => Context!.ApplyPseudoColors = !Context.ApplyPseudoColors;

		/// <summary>Handle property change events.</summary>
		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Only the pseudo-color flag matters and other frame properties are ignored. Null
			// event args compare unequal and are skipped.
			if (propertyChangedEventArgs?.PropertyName == "ApplyPseudoColors")
			{
				// IsChecked reads the flag live, so the raise alone makes bindings show the new
				// value.
				RaisePropertyChanged("IsChecked");
				// Re-evaluates whether the command can run, and is skipped when no callback is
				// attached.
				UpdateWidgetCommand?.Invoke();
			}
		}
	}
}
