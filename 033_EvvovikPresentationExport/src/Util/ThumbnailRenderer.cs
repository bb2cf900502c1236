using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.Util
{
    /// <summary>
    /// Renders exportable image views/
    /// </summary>
    public class ThumbnailRenderer
    {
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private Action<ExportableImageViewInfoExt, BitmapSource, double?> _frameRendered = (a, b, c) => { };
        private Action _renderingFinished = () => { };

        /// <summary>
        /// CTOR from a progress sequence factory and actions to inform of the progress.
        /// </summary>
        /// <param name="progressSequenceFactory">Creates the progress sequence used while rendering.</param>
        /// <param name="frameRendered">Event to be called when a frame has been rendered.</param>
        /// <param name="renderingFinished">Event that is calle dafter all avail view infos have been loaded or an exception is thrown.</param>
        public ThumbnailRenderer(Func<IProgressSequence> progressSequenceFactory,
            Action<ExportableImageViewInfoExt, BitmapSource, double?> frameRendered,
            Action renderingFinished)
        {
            _progressSequenceFactory = progressSequenceFactory;
            _frameRendered = frameRendered;
            _renderingFinished = renderingFinished;
        }

        /// <summary>
        /// Renders a thumbnail from each view info and passes it to the frame rendered event.
        /// </summary>
        public void RenderThumbnails(IExportableImageViewProvider exportableImageViewProvider)
        {
            // The callbacks are nulled only in the continuation, so a second call made while the
            // first run is still going gets past this check.
            if (_frameRendered == null)
            {
                throw new OwsInvalidOperationException("This instance of thumbnail renderer can only be used once.");
            }
            
            // The sequence is taken as a snapshot before rendering starts, so the count shown in
            // the progress start matches the loop.
            var exportableImageViewInfos = exportableImageViewProvider.ExportableImageViewInfo.ToList();
            var maxItemsToLoad = exportableImageViewInfos.Count();
            var processedRenderresults = 0;

            var progressPublisher = _progressSequenceFactory.Invoke();
            progressPublisher.PublishStart(Resources.RenderProgressShortDescription,
                string.Format(Resources.RenderProgressStartDescription, maxItemsToLoad), 0, 0, maxItemsToLoad);

            Task.Factory.StartNew(() =>
            {
                foreach (var viewInfo in exportableImageViewInfos)
                {
                    try
                    {
                        double? resolution;
                        // The scale is the larger render dimension divided by 1000, but never less
                        // than 0.5. A 3000 x 2000 image gives a factor of 3, and a 400 x 300 image
                        // gives 0.5.
                        var result = viewInfo.RenderBitmap(new Size(128, 128), VisualScaling.Create(renderSize => Math.Max(Math.Max(renderSize.Width, renderSize.Height) / 1000.0, 1.0 / 2.0)),out resolution);
                  

                        // Progress is published before the count is increased, so it shows the
                        // number of items finished before this one.
                        progressPublisher.PublishProgress(processedRenderresults);
                        progressPublisher.LongDescription = string.Format(Resources.RenderProgressDescription, processedRenderresults, maxItemsToLoad);

                        // This blocks the worker until the UI thread has added the item, so items
                        // arrive in source order.
                        System.Windows.Application.Current.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Background,
                            (Action) (() => _frameRendered(viewInfo, result, resolution)));
                        // The count only goes up on success. A view that fails to render is
                        // skipped silently and is missing from the list.
                        processedRenderresults++;
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }).ContinueWith(t =>
            {
                progressPublisher.PublishEnd();
                progressPublisher = null;
                _renderingFinished();
                _frameRendered = null;
                _renderingFinished = null;
            });
        }
    }
}
