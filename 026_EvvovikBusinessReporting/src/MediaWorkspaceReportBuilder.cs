/*
 * Builds a print report of a media workspace. It picks the frames to print: only the maximized
 * frame on a light-desk workspace, otherwise every frame. When overlays, scale markers or
 * mirroring need changing, it clones and adjusts those frames. It computes a region enclosing
 * them, and each frame becomes a report item whose image provider places and sizes it relative to
 * that region, so the page keeps the on-screen arrangement. The items and header/footer data go to
 * the report service, whose success or error token calls the caller back and then disposes every
 * image provider.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.Reporting
{
    public class MediaWorkspaceReportBuilder : IReportBuilderInternal<IMediaWorkspaceModel>
    {
        private readonly GeneralReportInfoProvider _infoProvider;
        private readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
        private readonly IReportService _reportService;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly ISidexisMediaFrameFactory _frameFactory;
        private readonly ILayoutManager _layoutManager;

        public MediaWorkspaceReportBuilder(GeneralReportInfoProvider infoProvider, MediaFrameReportInfoProvider mediaFrameReportInfoProvider, IReportService reportService, IMediaFrameModelRenderService renderService, ISidexisMediaFrameFactory frameFactory, ILayoutManager layoutManager)
        {
            _infoProvider = infoProvider;
            _mediaFrameInfoProvider = mediaFrameReportInfoProvider;
            _reportService = reportService;
            _renderService = renderService;
            _frameFactory = frameFactory;
            _layoutManager = layoutManager;
        }

        /// <summary>
        /// Must be set before BuildReport; it is read and dereferenced before the try block, so a
        /// null Context throws to the caller instead of reaching onReportCreationFailed.
        /// </summary>
        public IMediaWorkspaceModel Context { get; set; }

        public void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated, Action<Exception> onReportCreationFailed)
        {
            IMediaWorkspaceModel context = Context;
            var maxBasedWorkspace = context as IMaximizableFrameHost;
            // A maximized frame narrows the report to that one frame only when the workspace is
            // both a maximizable host and a light-desk workspace; any other workspace prints all
            // its frames.
            var frames = maxBasedWorkspace?.MaximizedFrame != null && maxBasedWorkspace is ILightDeskWorkspacePublicModel
                ? new List<IMediaFrameModel>
                {
                    maxBasedWorkspace.MaximizedFrame
                }
                : context.MediaFrames.ToList();

            try
            {
                // Only frames whose root is a raster image can count as mirrored; other media
                // roots are treated as unmirrored.
                var isAnyFrameMirrored = frames.Any(frame =>
                    frame.MediaRoot is IRasterImageModel &&
                    ((IRasterImageModel)frame.MediaRoot).Mirroring != VelnoLin.Tools.Extensions.Media.Contracts.AxisAligned2DMirroring.None);

                // The live frames are used directly only when nothing on them must change;
                // otherwise every frame is copied so that hiding overlays, unhiding scale
                // annotations and forcing high-contrast mirroring icons never alter what is on
                // screen.
                var frameClones = settings.ShowOverlays && !settings.EnsureScales && !isAnyFrameMirrored
                    ? frames
                    : frames.Select(mediaFrame =>
                    {
                        var frameClone = _frameFactory.Copy(mediaFrame);
                        MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(mediaFrame, frameClone);

                        if (!settings.ShowOverlays)
                        {
                            MediaFrameReportingHelper.RemoveOverlays(frameClone);
                        }

                        if (settings.EnsureScales)
                        {
                            frameClone.Annotations.OfType<IScaleAnnotationModel>().ForEach(scaleAnnotation =>
                            {
                                scaleAnnotation.IsHidden = false;
                            });
                        }

                        if (isAnyFrameMirrored)
                        {
                            frameClone.Annotations.OfType<IMirroringAnnotationModel>().ForEach(mirroringAnnotation =>
                            {
                                mirroringAnnotation.UseHighContrastIcons = true;
                                mirroringAnnotation.IsHidden = false;
                            });
                        }

                        return frameClone;
                    }).ToList();

                frameClones.ForEach(frame => Assertion.IsTrue(frame.MediaRoot.IsLoaded, "MediaRoot must be loaded!"));

                // Without an ROI, the region is the bounding box of all frames: frames at (0,0,
                // 100x50) and (100,0, 100x50) give (0,0)-(200,50). With no frames it falls back to
                // a 1x1 rect, which avoids a zero size in the divisions below.
                var region = settings.ROI ?? (frameClones.Any()
                    ? new Rect(
                    new Point(frameClones.Min(frame => frame.X), frameClones.Min(frame => frame.Y)),
                    new Point(frameClones.Max(frame => frame.X + frame.Width), frameClones.Max(frame => frame.Y + frame.Height)))
                    : new Rect(0, 0, 1, 1));

                // default fallback
                if (settings.LayoutFormat == ReportLayoutFormats.Default)
                {
                    // Equal width and height choose landscape; the 200x50 example also gives
                    // landscape. The chosen format is written back into settings.
                    settings.LayoutFormat = region.Width < region.Height
                        ? ReportLayoutFormats.Portrait // portrait 2x1
                        : ReportLayoutFormats.Landscape; // landscape 1x2
                }

                var patientInfo = _mediaFrameInfoProvider.GetPatient(frameClones, settings.AnonymizePatient);

                var imageItems =
                    frameClones.Select(frame => _mediaFrameInfoProvider.CreateReportItem(frame,
                        new WorkspaceImageProvider(
                            new Size(frame.Width / region.Width, frame.Height / region.Height),
                            (actualSize, availableWorkspaceSize, innerPosition) =>
                            {
                                if (!settings.Center)
                                {
                                    return innerPosition;
                                }
                                // The region is scaled by the frame's render scale and centered in
                                // the available space: frame width 100 drawn at 300 gives factor
                                // 3, so a 200x50 region becomes 600x150, and in 800x200 the
                                // position shifts by (100, 25).
                                var regionSizeInActualSize = region.Size.Multiply(actualSize.Width / frame.Width);
                                innerPosition.Offset(
                                    (availableWorkspaceSize.Width - regionSizeInActualSize.Width) / 2,
                                    (availableWorkspaceSize.Height - regionSizeInActualSize.Height) / 2);

                                return innerPosition;
                            },
                            new MediaFrameImageProvider(
                                frame,
                                _renderService.TryGetRenderer(frame),
                                settings.TargetDPI,
                                physicalSize: false,
                                sourceResolution: null,
                                positioningFunc: (mediaFrame, actualSize) =>
                                {
                                    // Places the frame by its offset from the region origin at
                                    // render scale: X 100 with region X 0 and factor 3 gives 300.
                                    var scaleFactor = actualSize.Width / mediaFrame.Width;
                                    return new Point((mediaFrame.X - region.X) * scaleFactor,
                                        (mediaFrame.Y - region.Y) * scaleFactor);
                                }))
                        , settings.ImageTitleFormat, settings.ShowFindings, _layoutManager.CurrentWorkspace.View as IZIndexProvider)).ToList();

                var headerFooterInfo = new DefaultHeaderFooterInfo
                {
                    Patient = patientInfo,
                    Practice = _infoProvider.GetPracticeInfo()
                };

                _reportService.CreateReport(imageItems, headerFooterInfo, ReportTypes.WorkspaceReport, styleID,
                    layout: new ReportLayout(settings.LayoutFormat, settings.TargetSize, settings.DisableHeaderFooter),
                    token: new ProcessingToken<ReportResult>
                    {
                        OnSuccess = reportResult =>
                        {
                            onReportCreated(reportResult);
                            // Providers are disposed only after the caller's callback returns, on
                            // both success and error, so the callback can still use the rendered
                            // images.
                            imageItems.ForEach(imageItem => imageItem.ImageProvider.Dispose());
                        },
                        OnError = reportResult =>
                        {
                            onReportCreationFailed(reportResult);
                            imageItems.ForEach(imageItem => imageItem.ImageProvider.Dispose());
                        }
                    });
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown synchronously while preparing items or calling
                // CreateReport; asynchronous failures arrive through the token's OnError instead.
                onReportCreationFailed(ex);
            }
        }

        public override string ToString()
        {
            return $"{nameof(MediaWorkspaceReportBuilder)}: Workspace: {Context}";
        }
    }
}
