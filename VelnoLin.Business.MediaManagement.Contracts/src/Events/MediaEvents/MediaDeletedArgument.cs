using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: media of a patient were deleted, purged or restored.
    /// </summary>
    public class MediaDeletedArgument
    {
        public IList<Guid> MediaGuids { get; set; }

        public Guid? PatientGuid { get; set; }

        public MediaDeletionType MediaDeletionType { get; set; }

        public bool WasSentFromAnotherClient { get; set; }
    }
}
