using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Command widget for the optimization contrast filter.
	/// </summary>
	public class OptimizationContrastCommandWidget : FilterCommandWidget
	{
		/// <inheritdoc />
		public OptimizationContrastCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddOptimizeContrast, category, eventAggregator)
		{
		}

		/// <inheritdoc />
		protected override IOwsViewFilter CreateFilter() => new CLAHEFilter();
	}
}
