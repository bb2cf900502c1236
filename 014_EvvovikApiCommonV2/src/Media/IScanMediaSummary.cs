using System;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Represents a scan media summary.
    /// </summary>
    public interface IScanMediaSummary : IMediaSummary
    {
        /// <summary>
        /// The assigned <see cref="Guid"/> of the order or null, if the scan has no assigned order.
        /// </summary>
        Guid? OrderGuid { get; }
    }
}
