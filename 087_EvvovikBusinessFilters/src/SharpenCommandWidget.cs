using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Command widget for the unsharp filter.
	/// </summary>
	public class SharpenCommandWidget : FilterCommandWidget
	{
		/// <inheritdoc />
		public SharpenCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddSharpen, category, eventAggregator)
		{
		}

		/// <inheritdoc />
		protected override IOwsViewFilter CreateFilter() => new UnsharpFilter(new UnsharpFilterParameters());
	}
}
