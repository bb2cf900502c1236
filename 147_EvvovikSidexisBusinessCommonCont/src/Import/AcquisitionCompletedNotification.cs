/*
 * Notification of a finished acquisition. It carries the media GUIDs, the client GUID, the
 * requesting station, a background-import flag and the patient GUID, all read-only after
 * construction.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AcquisitionCompletedNotification
    {
        public AcquisitionCompletedNotification(IEnumerable<Guid> mediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid patientGuid)
        {
            // ToList takes a snapshot, so a lazy query runs once here rather than on every read of
            // MediaInfos. A null sequence throws.
            MediaInfos = mediaInfos.ToList();
            ClientGuid = clientGuid;
            RequestingStation = requestingStation;
            WasBackgroundImport = wasBackgroundImport;
            PatientGuid = patientGuid;
        }

        public IEnumerable<Guid> MediaInfos { get; }

        public Guid ClientGuid { get; }

        public string RequestingStation { get; }

        public bool WasBackgroundImport { get; }

        public Guid PatientGuid { get; }
    }
}
