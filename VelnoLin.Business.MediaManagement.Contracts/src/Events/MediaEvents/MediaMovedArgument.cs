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

        /// <summary>
        /// The patient the media were moved from (<see cref="OldPatient"/>, else
        /// <see cref="PreviousPatient"/>).
        /// </summary>
        public Guid SourcePatientGuid => OldPatient != Guid.Empty ? OldPatient : PreviousPatient;

        /// <summary>
        /// The patient the media were moved to (<see cref="NewPatient"/>).
        /// </summary>
        public Guid DestinationPatientGuid => NewPatient;
    }
}
