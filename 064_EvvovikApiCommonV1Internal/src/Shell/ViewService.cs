using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Common.V1.Shell;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The first API version's view service: the second version's.
    /// </summary>
    internal class ViewService : V2.Internal.Shell.ViewService, IViewService
    {
        public ViewService(ILayoutManager layoutManager, IOwsCategorizedConfiguration categorizedConfiguration)
            : base(layoutManager, categorizedConfiguration)
        {
        }
    }
}
