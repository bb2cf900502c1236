using Evvovik.Api.Common.V1.Internal.Media;

namespace Evvovik.Api.Common.V1.Internal.MediaUi
{
    /// <summary>
    /// Turns a frame loaded in the application into the frame handed to add-ons of the first API version: the second
    /// version's loaded media frame factory, on the first version's media information factory.
    /// </summary>
    internal class MediaFrameFactory : V2.Internal.MediaFrame.LoadedMediaFrameFactory
    {
        public MediaFrameFactory(MediaInfoFactory mediaInfoFactory)
            : base(mediaInfoFactory)
        {
        }
    }
}
