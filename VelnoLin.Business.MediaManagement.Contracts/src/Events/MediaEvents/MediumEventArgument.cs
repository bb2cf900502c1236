using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Notification payload: one medium of a patient changed.
    /// </summary>
    public class MediumEventArgument
    {
        public Guid Guid { get; set; }

        public Guid? PatientGuid { get; set; }

        /// <summary>
        /// The medium (<see cref="Guid"/>).
        /// </summary>
        public Guid MediumGuid => Guid;
    }
}
