using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Command widget for the low-pass filter.
	/// </summary>
	public class LowpassFilterCommandWidget : FilterCommandWidget
	{
		/// <inheritdoc />
		public LowpassFilterCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddLowpass, category, eventAggregator)
		{
		}

		/// <inheritdoc />
		protected override IOwsViewFilter CreateFilter() => new LowPassFilter();
	}
}
