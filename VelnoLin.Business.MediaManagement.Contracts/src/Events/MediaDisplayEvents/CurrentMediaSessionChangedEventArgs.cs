using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The current media session before and after a change.
    /// </summary>
    public sealed class CurrentMediaSessionChangedEventArgs : OwsValueChangedEventArgs<IMediaSessionModel>
    {
        public CurrentMediaSessionChangedEventArgs(object source, IMediaSessionModel oldValue, IMediaSessionModel newValue)
            : base(oldValue, newValue)
        {
            Source = source;
        }

        /// <summary>
        /// The object that raised the change.
        /// </summary>
        public object Source { get; }
    }
}
