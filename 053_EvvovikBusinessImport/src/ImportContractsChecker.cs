/*
 * Holds the checks an import runs on a MediaInfo tree: that a patient is assigned, that enough
 * memory exists for the whole tree, and an audit entry when the assigned patient differs from the
 * one recorded in the media. The static tree walk is also used by DuplicateChecker to gather Guids
 * and hashes.
 */
namespace Evvovik.Business.Import
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.PatientManagement.Contracts;
    using Evvovik.Business.Import.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;

    public class ImportContractsChecker
    {
        private readonly IMediaWorkflowMemoryChecker _memChecker;

        private readonly IMediaToPatientAssignmentLogger _assignmentLogger;

        public ImportContractsChecker(IMediaWorkflowMemoryChecker memChecker,
                                      IMediaToPatientAssignmentLogger assignmentLogger)
        {
            _memChecker = memChecker;
            _assignmentLogger = assignmentLogger;
        }

        public void AssertPatientIsAssigned(MediaInfo mediaInfo, IPatientModel assignedPatient)
        {
            if (assignedPatient == null)
            {
                // Thrown as a plain Exception naming the root file path, so callers cannot tell it
                // apart from the memory failure by type.
                throw new Exception($"No patient assigned to item root {mediaInfo.Filepath}");
            }
        }

        public void AssertMemoryIsSufficient(MediaInfo mediaInfo)
        {
            // Sums CalculatedMemorySize over the root and every descendant with a long seed; e.g.
            // a root of 100 with two children of 50 each asks for 200 bytes.
            var size = GetSelfAndAllChildren(mediaInfo).Aggregate(0L, (l, r) => l + r.CalculatedMemorySize);
            if (_memChecker.IsEnoughMemoryAvailableToImportMedia(size) == false)
            {
                throw new Exception($"Not enough memory to load all {size} bytes of media data from import item root {mediaInfo.Filepath}");
            }
        }

        public static IEnumerable<MediaInfo> GetSelfAndAllChildren(MediaInfo start)
        {
            // Pre-order and lazy: the node comes first, then each child's subtree in order, and
            // every enumeration walks the tree again.
            return start.AsArray().Concat(start.Children.SelectMany(GetSelfAndAllChildren));
        }

        public void AuditChangeOfOriginalPatient(IMediaBaseModel mediaBaseModel, MediaInfo mediaInfo, IPatientModel assignedPatient)
        {
            // Media with no recorded patient has nothing to compare against, so nothing is logged.
            if (!mediaInfo.PatientInfo.HasValue)
            {
                return;
            }

            var originalPatientInfo = mediaInfo.PatientInfo.Value;
            var newPatientInfo = assignedPatient.GetPatientImportInfo();
            // Logs only when the assigned patient's import info differs from the recorded one;
            // equal infos produce no entry.
            if (!newPatientInfo.Equals(originalPatientInfo))
            {
                _assignmentLogger.LogReassignmentOfPatient(mediaBaseModel, originalPatientInfo, newPatientInfo);
            }
        }
    }
}
