using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Media;
using IMediaFrame = Evvovik.Api.Common.V2.MediaFrame.IMediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    /// <summary>
    /// Turns a frame loaded in the application into the frame handed to add-ons: a frame whose
    /// media is a raster image becomes a raster image frame, any other an unknown frame.
    /// </summary>
    internal class LoadedMediaFrameFactory
    {
        private readonly MediaContainerFactory _mediaContainerFactory;

        public LoadedMediaFrameFactory(MediaContainerFactory mediaContainerFactory)
        {
            _mediaContainerFactory = mediaContainerFactory;
        }

        /// <summary>
        /// Null (no frame) stays null.
        /// </summary>
        public IMediaFrame ToApi(IMediaFrameModel mediaFrameModel)
        {
            if (mediaFrameModel == null)
            {
                return null;
            }

            var mediaRoot = mediaFrameModel.MediaRoot;
            if (mediaRoot != null && _mediaContainerFactory.ToApi(mediaRoot) is IRasterImageContainer rasterImageContainer)
            {
                return new RasterImageMediaFrame(rasterImageContainer);
            }

            return new UnknownMediaFrame();
        }
    }
}
