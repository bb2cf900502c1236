/*
 * Renders a square thumbnail for each view info on a background task and hands each bitmap, with
 * its resolution, to a callback on the WPF dispatcher, publishing progress after every item.
 */
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Export.Resources.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Evvovik.ExportModule.Util
{
    internal static class ThumbnailRenderer
    {
        /// <summary>
        /// Side length of the square size handed to every render call.
        /// </summary>
        private const double ImageLimitSize = 128d;

        /// <summary>
        /// Render thumbnails asynchronously in a background thread, invoking a callback function on the main
        /// thread to set the rendered thumbnail on the view info.
        /// </summary>
        /// <param name="exportableImageViewInfoExts">List of view infos.</param>
        /// <param name="progressSequenceFactory">Factory for the progress sequence.</param>
        /// <param name="frameRendered">Callback function to set the thumbnail.</param>
        /// <returns>Rendering task.</returns>
        internal static Task RenderThumbnails(IList<ExportableImageViewInfoExt> exportableImageViewInfoExts, Func<IProgressSequence> progressSequenceFactory, Action<ExportableImageViewInfoExt, BitmapSource, double?> frameRendered)
        {
            var maxItemsToLoad = exportableImageViewInfoExts.Count;
            var processedRenderResults = 0;

            // The lambda writes the final count back into the captured local, so the task finishes
            // with the number of items processed; an empty list yields 0.
            return Task.Factory.StartNew(
                () => processedRenderResults = DoRenderThumbnails(exportableImageViewInfoExts, progressSequenceFactory, frameRendered, maxItemsToLoad, ImageLimitSize, processedRenderResults));
        }

        private static int DoRenderThumbnails(IList<ExportableImageViewInfoExt> exportableImageViewInfoExts, Func<IProgressSequence> progressSequenceFactory, Action<ExportableImageViewInfoExt, BitmapSource, double?> frameRendered, int maxItemsToLoad, double ImageLimitSize, int processedRenderResults)
            {
            using (var progressSequence = progressSequenceFactory.Invoke())
            {
                progressSequence.PublishStart(Resources.ThumbnailRenderer_Progress, 0, 0, maxItemsToLoad);

                foreach (var viewInfo in exportableImageViewInfoExts)
                {
                    try
                    {
                        // The scaling is the larger render dimension divided by 1000, floored at
                        // 0.5: a 1600x900 render gives 1.6, a 400x300 render gives 0.5.
                        var result = viewInfo.RenderBitmap(new Size(ImageLimitSize, ImageLimitSize), VisualScaling.Create(renderSize => Math.Max(Math.Max(renderSize.Width, renderSize.Height) / 1000, 0.5)), out var resolution);
                        // Dispatcher.Invoke blocks this worker until the callback has run on the
                        // UI thread, so callbacks arrive one at a time in list order.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => frameRendered(viewInfo, result, resolution)));
                    }
                    catch
                    {
                        // ignored
                    }

                    // Reached for failed items too, since exceptions are swallowed above; the
                    // post-increment reports the count before this item, so the first item
                    // publishes 0.
                    progressSequence.PublishProgress(processedRenderResults++);
                }
            }

            return processedRenderResults;
        }
    }
}
