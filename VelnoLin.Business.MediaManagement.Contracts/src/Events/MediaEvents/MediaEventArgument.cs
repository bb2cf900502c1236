using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: media of a patient changed.
    /// </summary>
    public class MediaEventArgument
    {
        public IList<Guid> MediaGuids { get; set; }

        public Guid? PatientGuid { get; set; }
    }
}
