using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Command widget for the inversion filter.
	/// </summary>
	public class InversionFilterCommandWidget : FilterCommandWidget
	{
		/// <inheritdoc />
		public InversionFilterCommandWidget(WidgetCategoryModel category, IOwsEventAggregator eventAggregator)
			: base(Sidexis.Business.Common.Contracts.Widgets.SidexisWidgetIds.ViewFilter_AddInversion, category, eventAggregator)
		{
		}

		/// <inheritdoc />
		protected override IOwsViewFilter CreateFilter() => new InversionFilter();
	}
}
