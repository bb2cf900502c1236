/*
 * Builds a preview image pair for a mirroring confirmation dialog without blocking the caller. The
 * public method returns an empty preview object at once and fills it on a new background thread.
 * That thread renders the frame's raster image with the frame's brightness, contrast, gamma,
 * inversion, pseudo-color settings and active filters. It then derives a flipped copy for the
 * chosen mirroring, freezes both bitmaps and hands them to the preview object. The preview object
 * is marked ready in every case, including when rendering fails.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Business.Common.MediaManagement
{
    internal sealed class BitmapRenderingHelper
    {
        #region Attributes

        /// <summary>
        /// Static, so the count is shared by every instance; each started thread gets the next
        /// value for its name.
        /// </summary>
        private static int _threadCounter;

        #region filter
        private readonly IFilterLocator _filterLocator;

        private readonly ILogger _logger;
        #endregion

        #endregion

        #region Constructors

        public BitmapRenderingHelper(IFilterLocator filterLocator, ILoggerService loggerService)
        {
            _filterLocator = filterLocator;
            // The logger is obtained under the MediaFrameManipulationManager type.
            _logger = loggerService.GetLogger(typeof(MediaFrameManipulationManager));
        }

        #endregion

        /// <summary>
        /// Returns before any rendering is done, so callers must wait for the returned object to
        /// become ready before reading its images.
        /// </summary>
        public IPreviewImageData GetMirroringPreviewImageDataAsync(IMediaFrameModel frame,
            AxisAligned2DMirroring mirroring)
        {
            var previewImageData = new PreviewImageData();
            // Interlocked keeps the numbers distinct when several calls run at once; past
            // int.MaxValue the value wraps to negative.
            var currentCount = Interlocked.Increment(ref _threadCounter);
            var previewTask = new Thread(() => CreateMirroringImageData(frame, mirroring, previewImageData))
            {
                Name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Bitmap Rendering Helper Thread {0}",
                    currentCount),
                Priority = ThreadPriority.AboveNormal,
                
            };
            // This must come before Start, since the apartment state cannot be changed once the
            // thread has started.
            previewTask.SetApartmentState(ApartmentState.STA);
            previewTask.Start();
            return previewImageData;
        }

        #region Private Methods

        private void CreateMirroringImageData(IMediaFrameModel frame,
            AxisAligned2DMirroring mirroring, IPreviewImageData previewImageData)
        {
            try
            {
                // The cast throws if the media root is not a raster image; the general catch below
                // logs that.
                var mediaRootC = (IRasterImageModel)frame.MediaRoot;
                var renderer = new OwsRasterImageSoftwareRenderer(_filterLocator);
                var imageVisualInformation = renderer.Render(mediaRootC,false, false, frame.Brightness, frame.Contrast, frame.Gamma, frame.ApplyInversion,
                                                                               frame.ApplyPseudoColors,
                                                                               frame.Filters.Where(filter => filter.IsActive).Select(filter => filter.Filter).ToList(),
                                                                               null);
                var rawImage = (OwsBitmapSource)imageVisualInformation.ToBitmapSource();
                BitmapSource mirroringPreviewImage;
                // None and unknown values leave the mirrored image null, so only the raw image is
                // delivered.
                switch (mirroring)
                {
                    case AxisAligned2DMirroring.None:
                        mirroringPreviewImage = null;
                        break;
                    case AxisAligned2DMirroring.Horizontal:
                        mirroringPreviewImage = rawImage.FlipVertical();
                        break;
                    case AxisAligned2DMirroring.Vertical:
                        mirroringPreviewImage = rawImage.FlipHorizontal();
                        break;
                    case AxisAligned2DMirroring.All:
                        mirroringPreviewImage = rawImage.FlipHorizontalAndVertical();
                        break;
                    default:
                        mirroringPreviewImage = null;
                        break;
                }
                // Frozen bitmaps can be read from threads other than this worker thread, which
                // ends after this method.
                rawImage.Freeze();
                mirroringPreviewImage?.Freeze();


                previewImageData.Update(rawImage, mirroringPreviewImage);
            }
            catch (ThreadAbortException x)
            {
                _logger?.Warn(
                    string.Format("A thread abort exception on thread with id {0},",
                        Thread.CurrentThread.ManagedThreadId) +
                    string.Format(" name {0}, and priority {1}", Thread.CurrentThread.Name, Thread.CurrentThread.Priority) +
                    " occurred during preparation of the current image and the preview image for the mirroring confirmation dialog.",
                    x);
                // Without ResetAbort the abort would be raised again at the end of this catch
                // block.
                Thread.ResetAbort();
            }
            catch (Exception exception)
            {
                _logger?.Warn(
                    string.Format("An exception on thread with id {0},", Thread.CurrentThread.ManagedThreadId) +
                    string.Format(" name {0}, and priority {1}", Thread.CurrentThread.Name, Thread.CurrentThread.Priority) +
                    " occurred during preparation of the current image and the preview image for the mirroring confirmation dialog.",
                    exception);
            }
            finally
            {
                // Runs after success or any caught failure, so a waiting consumer is released even
                // with no images.
                previewImageData?.SetDataToReady();
            }
        }

        #endregion
    }
}
