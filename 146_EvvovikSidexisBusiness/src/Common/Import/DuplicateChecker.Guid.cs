using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    public partial class DuplicateChecker
    {
        /// <summary>
        /// An item whose tree holds a guid that is already stored duplicates stored data, whichever
        /// patient it belongs to; otherwise it is no duplicate.
        /// </summary>
        private MediaDuplicationType CheckByGuid(IMediaImportItem importItem)
        {
            return GetTreeContainedGuids(importItem).Any(_mediaManager.DoesMediumExist)
                ? MediaDuplicationType.Data
                : MediaDuplicationType.None;
        }
    }
}
