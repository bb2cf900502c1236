/*
 * Notification of created exposures. It carries the media GUIDs and, separately, the
 * billing-relevant media GUIDs, plus the client, station, background flag and patient GUID.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ExposureCreatedNotification
    {
        public ExposureCreatedNotification(IEnumerable<Guid> mediaInfos, IEnumerable<Guid> billingRelevantMediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid patientGuid)
        {
            MediaInfos = mediaInfos.ToList();
            ClientGuid = clientGuid;
            RequestingStation = requestingStation;
            WasBackgroundImport = wasBackgroundImport;
            PatientGuid = patientGuid;
            // Unlike MediaInfos, this sequence is stored as passed and not copied. A lazy query
            // therefore runs again on each enumeration, and null is accepted.
            BillingRelevantMediaInfos = billingRelevantMediaInfos;
        }

        public IEnumerable<Guid> MediaInfos { get; }

        public Guid ClientGuid { get; }

        public string RequestingStation { get; }

        public bool WasBackgroundImport { get; }

        public Guid PatientGuid { get; }

        public IEnumerable<Guid> BillingRelevantMediaInfos { get; }
    }
}
