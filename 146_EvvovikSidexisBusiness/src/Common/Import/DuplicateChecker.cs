/*
 * Marks each media import item with a duplication type, first against media already stored for its
 * patient, then against the other items of the same batch. In the first pass, items whose media
 * tree (self plus all children) holds any contained GUID are checked by GUID, and all others by
 * import hash through the media manager. The second pass looks only at items the first pass left
 * at None that also have an effective patient. It groups them per patient and marks repeats of a
 * top-level GUID or import hash as WithinImport, so the two passes must run in this order.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Import.Utils;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.Sidexis.Business.Common.Import
{
    /// <inheritdoc />
    public partial class DuplicateChecker : IDuplicateChecker
    {
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        /// <param name="mediaManager">Менеджер по работе с медиа-данными</param>
        public DuplicateChecker(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        /// <inheritdoc />
        public void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate)
        {
            // Must run first: the in-batch pass reads the type set here and skips items already
            // marked as duplicates.
            CheckDuplicationInDatabase(itemsToUpdate);
            CheckDuplicationInGivenItems(itemsToUpdate);
        }

        private void CheckDuplicationInDatabase(IMediaImportItem[] itemsToCheck)
        {
            // Materialised so that Except below removes exactly these items, sending each item to
            // either the GUID check or the hash check.
            var etalonChecked = itemsToCheck.Where(HasTreeGuids).ToList();
            foreach (var etalonImportItem in etalonChecked)
            {
                etalonImportItem.MediaDuplicationType = CheckByGuid(etalonImportItem);
            }

            foreach (var notEtalonItem in itemsToCheck.Except(etalonChecked))
            {
                notEtalonItem.MediaDuplicationType = CheckByHash(notEtalonItem);
            }
        }

        private static bool HasTreeGuids(IMediaImportItem itemToCheck)
        {
            return GetTreeContainedGuids(itemToCheck).Any();
        }

        private static IReadOnlyCollection<System.Guid> GetTreeContainedGuids(IMediaImportItem mediaImportItem)
        {
            return ImportContractsChecker.GetSelfAndAllChildren(mediaImportItem.MediaInfo)
                       .SelectMany(mediaInfo => mediaInfo.ContainedGuids)
                       .ToList();
        }

        private MediaDuplicationType CheckByHash(IMediaImportItem importItem)
        {
            // With no assigned patient there is no stored media to compare against, so the item
            // counts as not duplicated.
            if (importItem.AssignedPatient == null)
            {
                return MediaDuplicationType.None;
            }

            var treeGuids = GetTreeContainedHashes(importItem);
            // One matching hash anywhere in the item's tree marks the whole item as a Data
            // duplicate; the lookup stops at the first hit.
            if (treeGuids.Any(importHash => _mediaManager.PatientHasMedia(importItem.AssignedPatient, importHash)))
            {
                return MediaDuplicationType.Data;
            }

            return MediaDuplicationType.None;
        }

        private static IReadOnlyCollection<string> GetTreeContainedHashes(IMediaImportItem mediaImportItem)
        {
            // Null hashes are dropped so that only real hashes are sent to the media manager.
            return ImportContractsChecker.GetSelfAndAllChildren(mediaImportItem.MediaInfo)
                       .Select(mediaInfo => mediaInfo.ImportHash)
                       .Where(importHash => importHash != null)
                       .ToList();
        }

        private static void CheckDuplicationInGivenItems(IEnumerable<IMediaImportItem> itemsToUpdate)
        {
            var patientEqualityComparer = new ConcatKeyPatientEqualityComparer();

            // Only items still at None and with an effective patient take part, so database
            // duplicates keep their type.
            var valuedAndNotEtalonItems = itemsToUpdate
                .Where(mediaImportItem => mediaImportItem.MediaDuplicationType == MediaDuplicationType.None)
                .Where(mediaImportItem => mediaImportItem.GetEffectivePatient() != null);

            var groupedByPatientItems = valuedAndNotEtalonItems.GroupBy(
                mediaImportItem => mediaImportItem.GetEffectivePatient()!.Value,
                patientEqualityComparer);

            var hashes = new List<string?>();
            var guids = new List<Guid>();

            foreach (var grouping in groupedByPatientItems)
            {
                // Hashes are compared only within one patient group, so equal hashes under
                // different patients are not flagged.
                hashes.Clear();
                foreach (var mediaImportItem in grouping)
                {
                    // An item with a top-level GUID is compared by that GUID alone and its hash is
                    // ignored. Items with neither a GUID nor a non-empty hash keep their current
                    // type.
                    if (mediaImportItem.MediaInfo.TopLevelGuid.HasValue)
                    {
                        mediaImportItem.MediaDuplicationType = guids.Contains(mediaImportItem.MediaInfo.TopLevelGuid.Value)
                                                                   ? MediaDuplicationType.WithinImport
                                                                   : MediaDuplicationType.None;

                        guids.Add(mediaImportItem.MediaInfo.TopLevelGuid.Value);
                    }
                    else if (!string.IsNullOrEmpty(mediaImportItem.MediaInfo.ImportHash))
                    {
                        // The first occurrence stays None and later ones become WithinImport. For
                        // example, three items with hash "h" for the same patient end up as None,
                        // WithinImport and WithinImport.
                        mediaImportItem.MediaDuplicationType = hashes.Contains(mediaImportItem.MediaInfo.ImportHash)
                                                                   ? MediaDuplicationType.WithinImport
                                                                   : MediaDuplicationType.None;
                        hashes.Add(mediaImportItem.MediaInfo.ImportHash);
                    }
                }
            }
        }
    }
}
