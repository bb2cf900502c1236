/*
 * Marks each import item with a MediaDuplicationType in two passes: first against media already
 * stored, then against other items in the same batch. The database pass splits items by whether
 * their MediaInfo tree holds any Guid. Items with a Guid go to CheckByGuid; the rest are matched
 * by import hash against the assigned patient's media through the IMediaManager. The batch pass
 * only looks at items the first pass left as NoDuplication and that have an effective patient, so
 * the two passes must run in that order.
 */
namespace Evvovik.Business.Import
{
    using Evvovik.Business.Import.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;
    using Evvovik.Business.Import.Utils;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;

    public partial class DuplicateChecker : IDuplicateChecker
    {
        /// <summary>
        /// Queried by CheckByHash for each hash in an item's tree.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        public DuplicateChecker(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        public void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate)
        {
            // Runs first because the batch pass skips items already flagged here; swapping the
            // calls would let this pass overwrite the batch results.
            CheckDuplicationInDatabase(itemsToUpdate);
            CheckDuplicationInGivenItems(itemsToUpdate);    
        }

        private void CheckDuplicationInDatabase(IMediaImportItem[] itemsToCheck)
        {
            // Materialised into a list so Except below compares against a fixed set instead of
            // walking the trees again. An item whose Guids sit only in child nodes still counts as
            // having Guids.
            var itemsRefer2Db = itemsToCheck.Where(HasTreeGuids).ToList();
            foreach (var mediaImportItem in itemsRefer2Db)
            {
                mediaImportItem.MediaDuplicationType = CheckByGuid(mediaImportItem);
            }

            // Every item not routed to the Guid check gets a hash verdict, so items in the array
            // leave this method with a type set.
            foreach (var mediaImportItem in itemsToCheck.Except(itemsRefer2Db))
            {
                mediaImportItem.MediaDuplicationType = CheckByHash(mediaImportItem);
            }
        }

        /// <summary>
        /// Tells whether there is at least one <see cref="Guid"/> in the <see cref="MediaInfo"/> tree of given <see cref="IMediaImportItem"/>.
        /// </summary>
        private static bool HasTreeGuids(IMediaImportItem itemToCheck)
        {
            return GetTreeContainedGuids(itemToCheck).Any();
        }

        /// <summary>
        /// Gets all <see cref="Guid"/>s contained in the tree of the <see cref="MediaInfo"/> of given item.
        /// </summary>
        private static IReadOnlyCollection<Guid> GetTreeContainedGuids(IMediaImportItem mediaImportItem)
        {
            // Flattens ContainedGuids of the root and all descendants; an empty result means the
            // item is treated as Guid-less.
            return ImportContractsChecker.GetSelfAndAllChildren(mediaImportItem.MediaInfo).SelectMany(mediaInfo => mediaInfo.ContainedGuids).ToList();
        }

        private MediaDuplicationType CheckByHash(IMediaImportItem importItem)
        {
            // Without an assigned patient there is nothing to compare against, so the item is
            // reported as not duplicated.
            if (importItem.AssignedPatient == null)
            {
                return MediaDuplicationType.NoDuplication;
            }

            var hashes = GetTreeContainedHashes(importItem);
            // Any stops at the first hash the patient already has; if the tree holds no non-null
            // hashes the list is empty and the result is NoDuplication.
            if(!hashes.Any(importHash => _mediaManager.PatientHasMedia(importItem.AssignedPatient, importHash)))
            {
                return MediaDuplicationType.NoDuplication;
            }

            return MediaDuplicationType.IsDuplicationOfExistingMediaHash;
        }

        /// <summary>
        /// Gets all hashes contained in the tree of the <see cref="MediaInfo"/> of given item.
        /// </summary>
        private static IReadOnlyCollection<string> GetTreeContainedHashes(IMediaImportItem mediaImportItem)
        {
            // Null hashes are dropped here so PatientHasMedia is never asked about a missing hash;
            // empty strings are kept.
            return ImportContractsChecker.GetSelfAndAllChildren(mediaImportItem.MediaInfo).Select(mediaInfo => mediaInfo.ImportHash).Where(importHash => importHash != null).ToList();
        }

        private static void CheckDuplicationInGivenItems(IEnumerable<IMediaImportItem> itemsToUpdate)
        {
            var comparer = new ConcatKeyPatientEqualityComparer();
            // Items already flagged by the database pass, or lacking an effective patient, are
            // left untouched. ConcatKeyPatientEqualityComparer decides which patients fall into
            // the same group.
            var itemsGroupedByPatient = itemsToUpdate
                                        .Where(mediaImportItem => mediaImportItem.MediaDuplicationType == MediaDuplicationType.NoDuplication)
                                        .Where(mediaImportItem => mediaImportItem.GetEffectivePatient().HasValue)
                                        .GroupBy(mediaImportItem => mediaImportItem.GetEffectivePatient().Value, comparer);

            // Hashes are tracked per patient and cleared for each group, while the Guid list is
            // shared across all groups, so a repeated top-level Guid is flagged even under another
            // patient.
            var distinctHashesPerPatient = new List<string>();
            var distinctGuids = new List<Guid>();
            foreach (var groupedImportItems in itemsGroupedByPatient)
            {
                distinctHashesPerPatient.Clear();
                foreach (var item in groupedImportItems)
                {
                    // A top-level Guid takes precedence, and such an item is never compared by
                    // hash. Items with neither a Guid nor a non-empty hash keep NoDuplication.
                    if (item.MediaInfo.TopLevelGuid != null)
                    {
                        item.MediaDuplicationType = distinctGuids.Contains(item.MediaInfo.TopLevelGuid.Value)
                                                        ? MediaDuplicationType.IsDuplicationOfAnotherImportMedia
                                                        : MediaDuplicationType.NoDuplication;

                        distinctGuids.Add(item.MediaInfo.TopLevelGuid.Value);
                    }
                    else if (!string.IsNullOrEmpty(item.MediaInfo.ImportHash))
                    {
                        // The first item with a given hash stays NoDuplication and later ones are
                        // flagged; e.g. hashes a, a, b for one patient give NoDuplication,
                        // IsDuplicationOfAnotherImportMedia, NoDuplication.
                        item.MediaDuplicationType = distinctHashesPerPatient.Contains(item.MediaInfo.ImportHash)
                                                        ? MediaDuplicationType.IsDuplicationOfAnotherImportMedia
                                                        : MediaDuplicationType.NoDuplication;

                        distinctHashesPerPatient.Add(item.MediaInfo.ImportHash);
                    }
                }
            }
        }
    }
}
