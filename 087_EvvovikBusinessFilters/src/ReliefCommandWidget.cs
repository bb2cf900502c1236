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
		protected override IOwsViewFilter CreateFilter() => new ReliefFilter();
	}
}
