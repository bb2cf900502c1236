using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V1.RemoteControl;

namespace Evvovik.Api.Common.V1.Internal.Runtime
{
    /// <summary>
    /// The first API version's source of legacy remote-control window messages: the second version's.
    /// </summary>
    internal class LegacyRemoteEventSource : V2.Internal.Runtime.LegacyRemoteEventSource, ILegacyRemoteEventSource
    {
        public LegacyRemoteEventSource(IOwsEventAggregator eventAggregator)
            : base(eventAggregator)
        {
        }
    }
}
