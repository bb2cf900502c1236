using System;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

using System.Windows;
using System.Windows.Media;

namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>
    /// A service that splits the viewbox display of the rendering by the mode.
    /// </summary>
    sealed class ClientViewboxRenderStrategy : IViewboxRenderStrategy
    {
        private readonly IRenderService _renderService;
        private readonly IMediaManager _mediaManager;
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager _mediaSessionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientViewboxRenderStrategy"/> class.
        /// </summary>
        /// <param name="renderService">The render service for the media objects which should be rendered.</param>
        /// <param name="mediaManager">The media service which loads the <see cref="IRasterImageModel"/> instance.</param>
        /// <param name="mediaSessionManager">The media service which get the current frames.</param>
        public ClientViewboxRenderStrategy(IRenderService renderService,
            IMediaManager mediaManager,
            VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager mediaSessionManager)
        {
            _renderService = renderService;
            _mediaManager = mediaManager;
            _mediaSessionManager = mediaSessionManager;
        }

        /// <summary>
        /// Tries to render the specified raster image or scan with the specified identity.
        /// </summary>
        /// <param name="rasterImageOrScanGuid">The identity of the raster image or scan which should rendered.</param>
        /// <param name="renderDeleted">true, if deleted objects are rendered; otherwise, false. The default value is true.</param>
        /// <param name="renderHidden">true, if hidden objects are rendered; otherwise, false. The default value is true.</param>
        /// <param name="isDeleted">true if the media object is deleted; otherwise, false.</param>
        /// <param name="isHidden">true if the media object is hidden; otherwise, false.</param>
        /// <returns>If no error occurred an instance which represents the rendering result; otherwise null.</returns>
        public ImageSource TryToRender(Guid rasterImageOrScanGuid, bool renderDeleted, bool renderHidden, out bool isDeleted, out bool isHidden)
        {
            // The model is read before any filter check because the out flags must be set on every
            // path, including the ones that return null.
            var mediaModel = _mediaManager.GetMediaModel<IRasterImageModel>(rasterImageOrScanGuid);
            isDeleted = mediaModel.IsDeleted;
            isHidden = mediaModel.IsHidden;

            // Deleted wins over hidden: a deleted item returns null here even when hidden items
            // are allowed.
            if (!renderDeleted && isDeleted)
            {
                return null;
            }

            // The non-short-circuit & gives the same result as && here, since both operands are
            // plain booleans without side effects.
            if (!renderHidden & isHidden)
            {
                return null;
            }

            // An open frame in the current workspace takes priority over the stored image, so a
            // preview shows the frame as it is being edited. With no session or workspace the
            // chain yields null and the stored image is used.
            IMediaFrameModel frame = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace?
                .MediaFrames.FirstOrDefault(mf => mf.MediaRoot.Guid == rasterImageOrScanGuid);

            if (frame != null)
            {
                var vectorRenderer = _renderService.TryGetRenderer<IFrameworkElementRenderer>(frame);
                if (vectorRenderer != null)
                {
                    // The frame's own width and height set the output size, so it renders at frame
                    // resolution rather than raster resolution.
                    return vectorRenderer.Render(new Size(frame.Width, frame.Height), minimizeMemory: false);
                }

                // A frame without a matching renderer returns null instead of falling back to the
                // stored image.
                return null;
            }

            // Load must run before the default source is read, because the raster header supplies
            // the render size below.
            mediaModel.Load();

            IRasterImageSource rasterImageSource = mediaModel.GetDefaultSourceInstance();
            IOwsRasterImage rasterImage = rasterImageSource.RasterImage;

            var mediaRenderer = _renderService.TryGetRenderer<MediaBaseModelRenderer>(mediaModel);

            // The output size equals the raster's pixel dimensions, for example 1200 by 900 pixels
            // for a 1200 by 900 image.
            return mediaRenderer.Render(new Size(rasterImage.Header.PixelWidth, rasterImage.Header.PixelHeight));
        }

        /// <summary>
        /// Tries to render the specified raster image or scan with the specified identity.
        /// </summary>
        /// <param name="rasterImageOrScanGuid">The identity of the raster image or scan which should rendered.</param>
        /// <param name="isDeleted">true if the media object is deleted; otherwise, false.</param>
        /// <param name="isHidden">true if the media object is hidden; otherwise, false.</param>
        /// <returns>If no error occurred an instance which represents the rendering result; otherwise null.</returns>
        public ImageSource TryToRender(Guid rasterImageOrScanGuid, out bool isDeleted, out bool isHidden)
        {
            // Hidden and deleted items are skipped here, while the out flags still report their
            // state.
            return TryToRender(rasterImageOrScanGuid, false, false, out isDeleted, out isHidden);
        }

        /// <summary>
        /// Tries to render the specified raster image or scan with the specified identity.
        /// </summary>
        /// <param name="rasterImageOrScanGuid">The identity of the raster image or scan which should rendered.</param>
        /// <param name="renderDeleted">true, if deleted objects are rendered; otherwise, false. The default value is true.</param>
        /// <param name="renderHidden">true, if hidden objects are rendered; otherwise, false. The default value is true.</param>
        /// <returns>If no error occurred an instance which represents the rendering result; otherwise null.</returns>
        public ImageSource TryToRender(Guid rasterImageOrScanGuid, bool renderDeleted, bool renderHidden)
        {
            bool isDeleted, isHidden;
            return TryToRender(rasterImageOrScanGuid, renderDeleted, renderHidden, out isDeleted, out isHidden);
        }

        /// <summary>
        /// Tries to render the specified raster image or scan with the specified identity.
        /// </summary>
        /// <param name="rasterImageOrScanGuid">The identity of the raster image or scan which should rendered.</param>
        /// <returns>If no error occurred an instance which represents the rendering result; otherwise null.</returns>
        public ImageSource TryToRender(Guid rasterImageOrScanGuid)
        {
            bool isDeleted, isHidden;
            // This overload skips deleted and hidden items, which differs from the
            // false-by-default wording in the parameter docs.
            return TryToRender(rasterImageOrScanGuid, false, false, out isDeleted, out isHidden);
        }
    }
}
