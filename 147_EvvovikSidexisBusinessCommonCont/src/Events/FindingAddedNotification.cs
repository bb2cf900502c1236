/*
 * Notification that pairs a media GUID with a patient GUID. The setters are private, so both
 * values are fixed once the constructor has run.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using System;

    public class FindingAddedNotification
    {
        public FindingAddedNotification(Guid mediaGuid, Guid patientGuid)
        {
            MediaGuid = mediaGuid;
            PatientGuid = patientGuid;
        }

        public Guid MediaGuid { get; private set; }

        public Guid PatientGuid { get; private set; }
    }
}
