using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: an exposure created new media for a patient.
    /// </summary>
    public class ExposureCreatedInfo
    {
        public Guid PatientGuid { get; set; }

        public IList<Guid> NewAcquiredMedia { get; set; }
    }
}
