using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The current workspace before and after a change.
    /// </summary>
    public sealed class CurrentMediaWorkspaceChangedEventArgs
    {
        public CurrentMediaWorkspaceChangedEventArgs(object source, IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue)
        {
            Source = source;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The object that raised the change.
        /// </summary>
        public object Source { get; }

        public IMediaWorkspaceModel OldValue { get; }

        public IMediaWorkspaceModel NewValue { get; }
    }
}
