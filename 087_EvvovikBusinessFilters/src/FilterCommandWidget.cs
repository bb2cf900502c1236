/*
 * Base for widgets that add one view filter to the current media frame. A widget is ready only
 * when the frame has a filter collection. Enabling and executing each call CreateFilter, wrap the
 * new filter in a one-item list and pass it to the frame's CanAdd or Add, so the checked instance
 * is never the one added.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Base for filter command widgets.
	/// </summary>
	public abstract class FilterCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
	{
		/// <summary>
		/// Set by the constructor and reachable from derived widgets in this assembly.
		/// </summary>
		private protected readonly IOwsEventAggregator _eventAggregator;

		/// <inheritdoc />
		protected FilterCommandWidget(string id, WidgetCategoryModel category, IOwsEventAggregator eventAggregator) : base(id, category) => _eventAggregator = eventAggregator;

		/// <inheritdoc />
		public override bool IsReadyForContext(IMediaFrameModel? context) => base.IsReadyForContext(context) && context?.Filters != null;

		/// <inheritdoc />
		protected override bool CanExecuteCommand() => Context!.CanAdd(new List<IOwsViewFilter> { CreateFilter() });

		/// <inheritdoc />
		protected override void ExecuteCommand() => Context!.Add(new List<IOwsViewFilter> { CreateFilter() });

		/// <summary>
		/// Create the filter of this command.
		/// </summary>
		/// <returns>The created filter.</returns>
		protected abstract IOwsViewFilter CreateFilter();
	}
}
