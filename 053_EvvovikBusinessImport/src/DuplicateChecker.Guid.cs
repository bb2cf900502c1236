namespace Evvovik.Business.Import
{
    using System.Linq;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;

    public partial class DuplicateChecker
    {
        /// <summary>
        /// An item whose tree holds a guid that is already stored is a duplicate of that medium,
        /// whichever patient it belongs to.
        /// </summary>
        private MediaDuplicationType CheckByGuid(IMediaImportItem importItem)
        {
            return GetTreeContainedGuids(importItem).Any(_mediaManager.DoesMediumExist)
                ? MediaDuplicationType.IsDuplicationOfExistingMediaGuid
                : MediaDuplicationType.NoDuplication;
        }
    }
}
