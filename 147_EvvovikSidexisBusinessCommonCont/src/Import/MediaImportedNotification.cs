/*
 * Notification of imported media. It carries the media GUIDs, the client GUID, the requesting
 * station, a background flag and a patient GUID that, unlike the acquisition notifications, can be
 * null.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class MediaImportedNotification
    {
        public MediaImportedNotification(IEnumerable<Guid> mediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid? patientGuid)
        {
            // ToList takes a snapshot, so MediaInfos stays fixed after construction; a null
            // sequence throws.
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

        public Guid? PatientGuid { get; }
    }
}
