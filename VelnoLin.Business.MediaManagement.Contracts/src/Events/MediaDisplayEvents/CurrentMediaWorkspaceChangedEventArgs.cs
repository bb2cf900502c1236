using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The current workspace before and after a change.
    /// </summary>
    public sealed class CurrentMediaWorkspaceChangedEventArgs : OwsValueChangedEventArgs<IMediaWorkspaceModel>
    {
        public CurrentMediaWorkspaceChangedEventArgs(object source, IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue)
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
