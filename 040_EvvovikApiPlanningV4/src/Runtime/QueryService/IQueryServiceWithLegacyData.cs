using System;
using Evvovik.Api.Planning.V4.Runtime.Legacy;

namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
    /// <summary>
    /// The query service that also reads the legacy scan metadata stored with a volume.
    /// </summary>
    public interface IQueryServiceWithLegacyData : IQueryService
    {
        /// <summary>
        /// The legacy metadata of the volume's first scan, or null when there is none.
        /// </summary>
        LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid);
    }
}
