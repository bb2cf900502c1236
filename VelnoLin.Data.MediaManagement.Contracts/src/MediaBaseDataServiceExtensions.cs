using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Reads of several media records at once.
    /// </summary>
    public static class MediaBaseDataServiceExtensions
    {
        /// <summary>
        /// The stored records of the given guids; guids with no stored medium are left out, so an
        /// empty result means none of them is stored.
        /// </summary>
        public static IList<MediaBaseDto> GetByGuids(this IMediaBaseDataService dataService, IEnumerable<Guid> guids)
        {
            if (dataService == null) throw new ArgumentNullException(nameof(dataService));
            if (guids == null) throw new ArgumentNullException(nameof(guids));
            return guids.Distinct().Select(dataService.GetByGuid).Where(dto => dto != null).ToList();
        }
    }
}
