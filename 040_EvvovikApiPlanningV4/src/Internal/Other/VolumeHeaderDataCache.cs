/*
 * Caches volume headers by guid. Each header is loaded from the gateway on first request, and
 * every Get returns a new VolumeHeaderInfo around the cached value.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Internal.Other
{
    internal class VolumeHeaderDataCache
    {
        private readonly IVolumeHeaderDataGateway _volumeHeaderDataGateway;
        private readonly Dictionary<Guid, VolumeHeader> _cache = new Dictionary<Guid, VolumeHeader>();

        public VolumeHeaderDataCache(IVolumeHeaderDataGateway volumeHeaderDataGateway)
        {
            _volumeHeaderDataGateway = volumeHeaderDataGateway;
        }

        public VolumeHeaderInfo Get(Guid volumeGuid)
        {
            if (!_cache.TryGetValue(volumeGuid, out var volumeHeader))
            {
                var volumeHeaderValue = _volumeHeaderDataGateway.TryLoadVolumeHeader(volumeGuid);

                // A missing header is not cached, so each later Get for that guid asks the gateway
                // again and returns null until a header exists.
                if (volumeHeaderValue == null)
                {
                    return null;
                }

                volumeHeader = volumeHeaderValue.Value;
                _cache[volumeGuid] = volumeHeader;
            }

            return new VolumeHeaderInfo(volumeHeader);
        }
    }
}
