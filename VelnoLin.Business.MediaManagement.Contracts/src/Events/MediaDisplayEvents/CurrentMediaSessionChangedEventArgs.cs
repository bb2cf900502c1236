using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The current media session before and after a change.
    /// </summary>
    public sealed class CurrentMediaSessionChangedEventArgs
    {
        public CurrentMediaSessionChangedEventArgs(object source, IMediaSessionModel oldValue, IMediaSessionModel newValue)
        {
            Source = source;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The object that raised the change.
        /// </summary>
        public object Source { get; }

        public IMediaSessionModel OldValue { get; }

        public IMediaSessionModel NewValue { get; }
    }
}
