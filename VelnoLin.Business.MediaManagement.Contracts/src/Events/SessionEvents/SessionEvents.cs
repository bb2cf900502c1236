using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents
{
    /// <summary>
    /// The events about media sessions.
    /// </summary>
    public static class SessionEvents
    {
        /// <summary>
        /// Published when the current media session changes.
        /// </summary>
        public class CurrentMediaSessionChangedEvent : OwsCompositePresentationEvent<CurrentMediaSessionChangedEventArgs>
        {
        }

        /// <summary>
        /// Published when a media session got a new title.
        /// </summary>
        public class MediaSessionTitleChangedEvent : OwsSelectiveCompositePresentationEvent<SessionTitleChangedArgs>
        {
        }

        /// <summary>
        /// Published when a stored media session changed.
        /// </summary>
        public class MediaSessionPersistanceChangedEvent : OwsSelectiveCompositePresentationEvent<SessionPersistanceChangedArgs>
        {
        }
    }
}
