using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents
{
    /// <summary>
    /// Notification payload: a stored media session changed.
    /// </summary>
    public class SessionPersistanceChangedArgs
    {
        public Guid PatientGuid { get; set; }

        public Guid SessionGuid { get; set; }

        public bool AffectsAvailableFunctionality { get; set; }

        public string SendingStationName { get; set; }
    }
}
