/*
 * Renders a viewset into a frozen bitmap. It builds a rendering view model from the viewset's view
 * boxes, lays out a ViewsetView and draws it into a RenderTargetBitmap. The public Render
 * overloads pack their arguments into a ViewsetRenderData whose RenderedImage starts as a frozen
 * empty placeholder. The private Render then runs the work on the caller's STA thread, or on a new
 * STA thread that it waits on for up to five seconds. Failures are logged and the placeholder or a
 * new empty image is returned instead of null. The site manager and logger are static, so all
 * instances share whatever the latest constructor assigned.
 */
using VelnoLin.Business.Model;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Size = VelnoLin.Data.Dto.Viewsets.Size;
using SystemSize = System.Windows.Size;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Rect = System.Windows.Rect;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <inheritdoc />
    public sealed class ViewsetRenderer : IViewsetRenderer
    {
        /// <summary>
        /// Serializes the assignment of the shared static fields when several instances are
        /// constructed concurrently.
        /// </summary>
        private static readonly object STATIC_LOCK = new();

        /// <summary>
        /// Static so that the static rendering steps and IsDentalChartFdi can reach it; each
        /// constructor overwrites it.
        /// </summary>
        private static ISiteManager _siteManager;
        /// <summary>
        /// Per instance, and handed to the static steps through ViewsetRenderData.
        /// </summary>
        private readonly IViewboxRenderStrategy _viewboxRenderStrategy;
        private static ILogger _logger;

        /// <summary>
        /// Initializes a new instance of <see cref="ViewsetRenderer"/>. The site manager and the logger are kept for
        /// every instance, since the rendering steps are static.
        /// </summary>
        /// <param name="viewboxRenderStrategy">Renders the images of the viewset's boxes.</param>
        /// <param name="siteManager">Site manager, read for the dental chart type.</param>
        /// <param name="loggerService">Logger service instance.</param>
        public ViewsetRenderer(IViewboxRenderStrategy viewboxRenderStrategy, ISiteManager siteManager, ILoggerService loggerService)
        {
            _viewboxRenderStrategy = viewboxRenderStrategy;

            // The static fields are replaced together under the lock so another constructor cannot
            // interleave between the two assignments.
            lock (STATIC_LOCK)
            {
                _siteManager = siteManager;
                _logger = loggerService.GetLogger(GetType());
            }
        }

        /// <summary>
        /// Determines whether this instance targets specifically the FDI chart type.
        /// </summary>
        /// <remarks>
        /// This enables a FDI tooth numbering specific behavior and is only applied by clients relying on dental charting (in DataView).
        /// </remarks>
        public static bool IsDentalChartFdi => _siteManager.IsDentalChartFDI;

        /// <inheritdoc />
        public BitmapSource Render(ViewsetDto viewsetDto)
        {
            return Render(viewsetDto, false, false, ViewsetDefinitions.NormedScale);
        }

        /// <inheritdoc />
        public BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview)
        {
            return Render(viewsetDto, renderIcon, renderPreview, ViewsetDefinitions.NormedScale);
        }

        /// <inheritdoc />
        public BitmapSource Render(ViewsetDto viewsetDto, double desiredWidth)
        {
            return Render(viewsetDto, false, false, desiredWidth);
        }

        /// <inheritdoc />
        public BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview, double desiredWidth)
        {
            // Bundles everything the static rendering path needs, since a thread start receives a
            // single state object.
            var viewsetRenderData = new ViewsetRenderData
            {
                ViewboxRenderStrategy = _viewboxRenderStrategy,
                Viewset = viewsetDto,
                RenderAsIcon = renderIcon,
                RenderAsPreview = renderPreview,
                DesiredWidth = desiredWidth
            };

            // The placeholder is frozen, so it can be read from any thread. If the rendering
            // thread times out or fails, EnsureValidInstance returns this image instead of null.
            viewsetRenderData.RenderedImage = new BitmapImage();
            viewsetRenderData.RenderedImage.Freeze();

            return Render(viewsetRenderData);
        }

        /// <summary>
        /// Builds one item per view box. The image is rendered only when a GUID is associated;
        /// Guid.Empty yields a null image. The region string is deserialized and mapped using the
        /// current FDI chart setting.
        /// </summary>
        private static IRenderingItemViewModel TransformRenderingItem(IViewboxRenderStrategy viewboxRenderStrategy, ViewBoxDto viewBoxDto, bool renderIcon, bool renderPreview)
        {
            return new RenderingItemViewModel(viewBoxDto.MediaDescriptorLogicalName,
                viewBoxDto.SensorRotation.TransformSensorOrientation(),
                viewBoxDto.Frame.TransformRectangle(),
                viewBoxDto.OrderPosition,
                viewBoxDto.AssociatedImageGuid,
                viewBoxDto.AssociatedImageGuid == Guid.Empty ? null : viewboxRenderStrategy.TryToRender(viewBoxDto.AssociatedImageGuid),
                ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion).ToAnatomicRegions(IsDentalChartFdi))
            {
                IsIconRendering = renderIcon,
                IsPreviewRendering = renderPreview
            };
        }

        /// <summary>
        /// The result is whatever RenderedImage holds when rendering finishes or the wait ends,
        /// falling back to a new empty frozen image.
        /// </summary>
        private static BitmapSource Render(ViewsetRenderData viewsetRenderData)
        {
            BitmapSource result = null;

            try
            {
                // We need a dedicated STA thread for rendering so we can use all wonderful WPF-functionality and don't get any cross-thread exceptions Oo
                if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                {
                    RenderAndAssign(viewsetRenderData);
                    result = EnsureValidInstance(viewsetRenderData);
                }
                else
                {
                    // Receives the ViewsetRenderData as its start parameter, which RenderAndAssign
                    // casts back.
                    var renderingThread = new Thread(state =>
                    {
                        try
                        {
                            RenderAndAssign(state);
                        }
                        finally
                        {
                            // Release the dispatcher and WPF resources owned by this rendering thread.
                            Dispatcher.FromThread(Thread.CurrentThread)?.InvokeShutdown();
                        }
                    })
                    {
                        // A background thread does not keep the process alive if rendering
                        // outlasts the wait.
                        IsBackground = true
                    };
                    // The apartment state must be set before Start, because WPF visuals require an
                    // STA thread.
                    renderingThread.SetApartmentState(ApartmentState.STA);

                    renderingThread.Start(viewsetRenderData);

                    // Wait at most 5 seconds before returning an empty model.
                    renderingThread.Join(5000);
                    // On timeout this returns the placeholder, or any image the thread has
                    // assigned so far.
                    result = EnsureValidInstance(viewsetRenderData);
                }
            }
            catch (Exception e)
            {
                _logger.Warn("An exception occurred during rendering of a viewset.", e);
                // A null result means the exception came before any assignment, so it falls back
                // to the render data's image.
                if (result is null)
                {
                    result = EnsureValidInstance(viewsetRenderData);
                }
            }

            return result;
        }

        /// <summary>
        /// Never returns null. For example, null render data or a null RenderedImage both yield a
        /// new empty frozen BitmapImage.
        /// </summary>
        private static BitmapSource EnsureValidInstance(ViewsetRenderData viewsetRenderData)
        {
            BitmapSource renderedImage = null;

            if (viewsetRenderData != null)
            {
                renderedImage = viewsetRenderData.RenderedImage;
            }

            if (renderedImage is null)
            {
                // We recover to a default instance.
                renderedImage = new BitmapImage();
                renderedImage.Freeze();
            }

            return renderedImage;
        }

        /// <summary>
        /// Takes an object so it can serve directly as a thread start. It swallows all exceptions
        /// after logging them, because an unhandled exception on a worker thread would end the
        /// process.
        /// </summary>
        private static void RenderAndAssign(object threadState)
        {
            try
            {
                var viewsetRenderData = threadState as ViewsetRenderData;

                // Any other state object is ignored, and the caller then receives the placeholder.
                if (viewsetRenderData is null)
                {
                    return;
                }

                // With no viewset there is nothing to draw, so the existing placeholder is kept,
                // or a new empty image if there was none.
                if (viewsetRenderData.Viewset is null)
                {
                    viewsetRenderData.RenderedImage = EnsureValidInstance(viewsetRenderData);
                    return;
                }

                PeformRendering(viewsetRenderData);
            }
            catch (ThreadAbortException e)
            {
                _logger.Warn("A thread abort exception was raised on a thread used for rendering a viewset image.", e);
                // Cancels the pending abort so it is not rethrown when the catch block ends.
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                _logger.Warn("An unexpected exception occurred on a thread used for rendering a viewset image.", e);
            }
        }

        private static void PeformRendering(ViewsetRenderData rdt)
        {
            // Preview takes precedence: when both flags are set, the viewset renders as a preview
            // rather than an icon.
            rdt.RenderAsIcon = rdt.RenderAsIcon && !rdt.RenderAsPreview;

            var viewsetSize = rdt.Viewset.TotalSize;
            var scale = 1d;
            // Keeps the viewset's aspect ratio. For example, a 200×100 total size with
            // DesiredWidth 400 gives scale 0.5 and a 400×200 target. A zero or negative dimension
            // leaves the scale at 1, which gives a square.
            if (viewsetSize.Width > 0 && viewsetSize.Height > 0)
            {
                // Width of the DD will always be constant.
                scale = viewsetSize.Height / viewsetSize.Width;
            }

            var size = new SystemSize(rdt.DesiredWidth, rdt.DesiredWidth * scale);

            // The rendering view model provides all items required to render the viewset instance
            var model = new RenderingViewModel(rdt.Viewset.AssociatedMediaDescriptorName,
                ((ViewsetDto)rdt.Viewset).TotalSize.TransformSize(),
                ((ViewsetDto)rdt.Viewset).ViewBoxes.Select(viewBox => TransformRenderingItem(
                    rdt.ViewboxRenderStrategy,
                    viewBox,
                    rdt.RenderAsIcon,
                    rdt.RenderAsPreview)).ToList())
            {
                IsIconRendering = rdt.RenderAsIcon,
                IsPreviewRendering = rdt.RenderAsPreview
            };

            // The view itself is represented by our well known ViewsetView class.
            var viewsetDd = new ViewsetView()
            {
                ViewModel = model
            };

            // Measure, Arrange and UpdateLayout must run first, because the view is never shown in
            // a window. Without them, ActualWidth and ActualHeight stay zero.
            viewsetDd.Measure(size);
            viewsetDd.Arrange(new Rect(size));
            viewsetDd.UpdateLayout();

            // The actual size is truncated to whole pixels at 96 DPI, so one logical unit maps to
            // one pixel.
            var renderTarget = new RenderTargetBitmap((int)viewsetDd.ActualWidth, (int)viewsetDd.ActualHeight, 96, 96,
                PixelFormats.Pbgra32);
            renderTarget.Render(viewsetDd);
            // Freezing lets the bitmap created on the rendering thread be used by the thread that
            // called Render.
            renderTarget.Freeze();
            viewsetDd.UpdateLayout();

            rdt.RenderedImage = renderTarget;
        }
    }
}
