using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    /// <summary>
    /// Pre-import checks for one import item root: patient assignment, free memory, and auditing
    /// when the source patient is replaced.
    /// </summary>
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
                throw new Exception("No patient assigned to item root " + mediaInfo.Filepath);
            }
        }

        public void AssertMemoryIsSufficient(MediaInfo mediaInfo)
        {
            //get memory check requirement
            long totalSize = GetSelfAndAllChildren(mediaInfo)
                .Aggregate<MediaInfo, long>(0, (l, r) => l + r.CalculatedMemorySize);
            // Throws before any data is loaded, so a failed check leaves nothing half imported.
            if (!_memChecker.IsEnoughMemoryAvailableToImportMedia(totalSize))
            {
                throw new Exception(
                    String.Format("Not enough memory to load all {0} bytes of media data from import item root {1}",
                        totalSize, mediaInfo.Filepath));
            }
        }

        public static System.Collections.Generic.IEnumerable<MediaInfo> GetSelfAndAllChildren(MediaInfo start)
        {
            // Pre-order, depth first: the item comes before its children, and each child before
            // its own subtree.
            return start.AsArray().Concat(start.Children.SelectMany(GetSelfAndAllChildren));
        }

        /// <summary>
        /// Log changes of patient. If a media is imported and another source patient is set for the media, a comment will be logged
        /// </summary>
        /// <param name="mediaBaseModel">e.g. IImageModel, IPanoramicModel, ...</param>
        /// <param name="mediaInfo"> if assignedPatient was not null the import info may contain the source patient</param>
        /// <param name="assignedPatient">new assigned patient</param>
        public void AuditChangeOfOriginalPatient(IMediaBaseModel mediaBaseModel, MediaInfo mediaInfo,
            IPatientModel assignedPatient)
        {
            var patientInfo = mediaInfo.PatientInfo;
            // Without source patient data in the import info there is nothing to compare against.
            if (!patientInfo.HasValue)
            {
                //nothing to log
                return;
            }

            // assignedPatient must not be null here; run AssertPatientIsAssigned first.
            var newPatientInfo = assignedPatient.GetPatientImportInfo();
            // Only a real change of patient is audited; reimporting to the same patient writes no
            // entry.
            if (newPatientInfo.Equals(patientInfo.Value))
            {
                //nothing to log
                return;
            }

            _assignmentLogger.LogReassignmentOfPatient(mediaBaseModel, patientInfo.Value, newPatientInfo);
        }
    }
}
