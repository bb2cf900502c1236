using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The current frame before and after a change.
    /// </summary>
    public sealed class CurrentMediaFrameChangedEventArgs
    {
        public CurrentMediaFrameChangedEventArgs(object source, IMediaFrameModel oldValue, IMediaFrameModel newValue)
        {
            Source = source;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The object that raised the change.
        /// </summary>
        public object Source { get; }

        public IMediaFrameModel OldValue { get; }

        public IMediaFrameModel NewValue { get; }
    }
}
