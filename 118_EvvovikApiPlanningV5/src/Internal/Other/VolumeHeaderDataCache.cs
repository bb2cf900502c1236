/*
 * Memoizes volume headers by volume Guid, so each header is loaded through the gateway at most
 * once per cache instance. Entries are never removed. Every call, hit or miss, returns a new
 * VolumeHeaderInfo around the stored header.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    internal class VolumeHeaderDataCache
    {
        private readonly Dictionary<Guid, VolumeHeader> _cache;
        private readonly IVolumeHeaderDataGateway _volumeHeaderDataGateway;

        public VolumeHeaderDataCache(IVolumeHeaderDataGateway volumeHeaderDataGateway)
        {
            _cache = new Dictionary<Guid, VolumeHeader>();
            _volumeHeaderDataGateway = volumeHeaderDataGateway;
        }

        public VolumeHeaderInfo Get(Guid volumeGuid)
        {
            if (_cache.TryGetValue(volumeGuid, out var volumeHeader))
            {
                return new VolumeHeaderInfo(volumeHeader);
            }

            var optionalVolumeHeader = _volumeHeaderDataGateway.TryLoadVolumeHeader(volumeGuid);

            // Misses are not cached, so a volume without a header is queried from the gateway
            // again on each call.
            if (!optionalVolumeHeader.HasValue)
            {
                return null;
            }

            volumeHeader = optionalVolumeHeader.Value;
            // The indexer adds or overwrites the entry for this Guid.
            _cache[volumeGuid] = volumeHeader;
            return new VolumeHeaderInfo(volumeHeader);
        }
    }
}
