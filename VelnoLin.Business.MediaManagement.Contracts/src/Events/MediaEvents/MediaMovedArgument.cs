using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: media were moved from one patient to another.
    /// </summary>
    public class MediaMovedArgument
    {
        public IList<Guid> MediaGuids { get; set; }

        public Guid OldPatient { get; set; }

        public Guid NewPatient { get; set; }

        public Guid PreviousPatient { get; set; }
    }
}
