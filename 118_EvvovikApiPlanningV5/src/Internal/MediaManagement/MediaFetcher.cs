using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Fetches the loaded media models of the given Guids from the media manager.
    /// </summary>
    internal class MediaFetcher
    {
        private readonly IMediaManager _mediaManager;

        public MediaFetcher(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        public IEnumerable<IMediaBaseModel> FetchMedia(IEnumerable<Guid> guids)
        {
            return guids.Distinct().Select(guid => _mediaManager.GetMediaModel<IMediaBaseModel>(guid)).Where(medium => medium != null).ToList();
        }
    }
}
