using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents
{
    /// <summary>
    /// Notification payload: a media session got a new title.
    /// </summary>
    public class SessionTitleChangedArgs
    {
        public Guid SessionGuid { get; set; }

        public string NewSessionTitle { get; set; }
    }
}
