using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFramePropertyChangedEvents
{
    /// <summary>
    /// The frame whose property changed and the name of the property.
    /// </summary>
    public sealed class MediaFramePropertyChangedEventEventArgs
    {
        public MediaFramePropertyChangedEventEventArgs(IMediaFrameModel mediaFrame, string propertyName)
        {
            MediaFrame = mediaFrame;
            PropertyName = propertyName;
        }

        public IMediaFrameModel MediaFrame { get; }

        public string PropertyName { get; }
    }
}
