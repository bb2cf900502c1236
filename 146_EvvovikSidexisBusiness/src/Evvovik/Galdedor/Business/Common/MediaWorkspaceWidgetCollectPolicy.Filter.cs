using System.Collections.Generic;
using System.Linq;
using IRegistrationCategory = VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory;

namespace Evvovik.Sidexis.Business.Common
{
	public abstract partial class MediaWorkspaceWidgetCollectPolicy<TResponsibleWorkspace>
	{
		/// <summary>
		/// A widget is collected for a context when it is registered for one of the toolbars this
		/// policy serves.
		/// </summary>
		private bool Filter<TContext>(IEnumerable<IRegistrationCategory> registrationCategories)
		{
			return registrationCategories != null && registrationCategories.Any(_supportedToolbars.Contains);
		}
	}
}
