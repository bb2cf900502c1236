using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: media were acquired for a patient.
    /// </summary>
    public class MediaAcquisitionInfo
    {
        public IList<Guid> MediaInfos { get; set; }

        public Guid PatientGuid { get; set; }

        public bool OrderWasSentFromOtherStation { get; set; }

        public bool WasBackgroundImport { get; set; }

        public bool NotificationWasSentFromOtherStation { get; set; }
    }
}
