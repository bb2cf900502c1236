using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Command widget for the relief filter.
	/// </summary>
	public class ReliefCommandWidget : FilterCommandWidget
	{
		/// <inheritdoc />
		public ReliefCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddRelief, category, eventAggregator)
		{
		}

		/// <inheritdoc />
		protected override IOwsViewFilter CreateFilter() => new ReliefFilter();
	}
}
