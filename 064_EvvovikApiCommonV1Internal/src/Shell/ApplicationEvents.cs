using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V1.Shell;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The first API version's application events: the second version's.
    /// </summary>
    internal class ApplicationEvents : V2.Internal.Shell.ApplicationEvents, IApplicationEvents
    {
        public ApplicationEvents(IOwsEventAggregator owsEventAggregator)
            : base(owsEventAggregator)
        {
        }
    }
}
