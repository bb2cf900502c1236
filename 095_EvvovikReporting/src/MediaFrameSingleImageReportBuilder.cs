/*
 * Builds a single-image report from a copy of the frame held in Context, so the caller's frame is
 * never edited. BuildReport prepares the copy first: an optional DicomPrint adjustment, a zoom to
 * the region of interest, then removing overlays and unhiding annotations as the settings ask. It
 * then picks a page orientation and wraps the copy in an image provider. The image item, patient,
 * practice and title go to the report service, whose callbacks pass the result on and then dispose
 * the provider. Context must be set before BuildReport is called.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using System;
using System.Linq;

namespace Evvovik.Reporting
{
    public class MediaFrameSingleImageReportBuilder : IReportBuilderInternal<IMediaFrameModel>
    {
        #region Fields

        private readonly GeneralReportInfoProvider _infoProvider;
        private readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
        private readonly IReportService _reportService;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly ISidexisMediaFrameFactory _frameFactory;
        private readonly IUIDispatcherContext _dispatcherContext;
        /// <summary>
        /// The only mutable field, set through Context. BuildReport reads it and never changes it.
        /// </summary>
        private IMediaFrameModel _mediaFrame;

        #endregion

        #region CTOR

        public MediaFrameSingleImageReportBuilder(
            GeneralReportInfoProvider infoProvider,
            MediaFrameReportInfoProvider mediaFrameReportInfoProvider,
            IReportService reportService,
            IMediaFrameModelRenderService renderService,
            ISidexisMediaFrameFactory frameFactory,
            IUIDispatcherContext dispatcherContext)
        {
            _infoProvider = infoProvider;
            _mediaFrameInfoProvider = mediaFrameReportInfoProvider;
            _reportService = reportService;
            _renderService = renderService;
            _frameFactory = frameFactory;
            _dispatcherContext = dispatcherContext;
        }

        #endregion

        #region Properties

        public IMediaFrameModel Context
        {
            get { return _mediaFrame; }
            set { _mediaFrame = value; }
        }

        #endregion

        #region Methods ([IReportBuilder])

        public void BuildReport(
            ReportBuildSettings settings,
            object styleID,
            Action<ReportResult> onReportCreated,
            Action<Exception> onReportCreationFailed)
        {
            // This assertion sits outside the try block. A failed assertion, or a null Context,
            // reaches the caller directly rather than onReportCreationFailed.
            Assertion.IsTrue(Context.MediaRoot.IsLoaded , "MediaRoot must be loaded!");

            try
            {
                // All later edits apply to this copy. The original Context is only passed to the
                // DicomPrint adjustment as its source.
                var mediaFrame = _frameFactory.Copy(Context);

                // Perform hacks!
                if (styleID is ReportStyles && (ReportStyles)styleID == ReportStyles.DicomPrint)
                {
                    // The type check comes before the cast, so a null styleID or one of another
                    // type skips this step instead of throwing.
                    MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(
                        Context,
                        mediaFrame);
                }

                // Sends the double zoom to the ROI through the dispatcher context, using
                // BeginInvoke, rather than running it inline.
                mediaFrame.ShowCompleteRoi(_dispatcherContext);

                if (!settings.ShowOverlays)
                {
                    // Keeps colored-line, 3D orientation indicator and focus-point annotations and
                    // removes every other annotation.
                    mediaFrame.RemoveOverlays();
                }

                if (settings.EnsureScales)
                {
                    // When EnsureScales is false, scale annotations keep whatever visibility the
                    // copy already had.
                    mediaFrame.Annotations
                              .OfType<IScaleAnnotationModel>()
                              .ForEach(scaleAnnotation => scaleAnnotation.IsHidden = false);
                }

                // Ensure that mirroring mark will be visible!
                mediaFrame.Annotations
                          .OfType<IMirroringAnnotationModel>()
                          .ForEach(
                              mirroringAnnotation =>
                              {
                                  mirroringAnnotation.IsHidden = false;
                                  mirroringAnnotation.UseHighContrastIcons = true;
                              });

                // This writes back into the caller's settings object. The comparison is strict:
                // 800×600 gives Landscape, and a square 500×500 frame also gives Landscape.
                if (settings.LayoutFormat == ReportLayoutFormats.Auto)
                {
                    settings.LayoutFormat = mediaFrame.Width < mediaFrame.Height
                                                ? ReportLayoutFormats.Portrait
                                                : ReportLayoutFormats.Landscape;
                }

                // The position callback always returns the point (0,0). The resolution is read
                // through a lambda each time the provider calls it, not captured now.
                var imageProvider = new MediaFrameImageProvider(
                    mediaFrame,
                    _renderService.TryGetRenderer(mediaFrame),
                    settings.TargetDPI,
                    settings.ScalingMode == ScalingMode.ZoomToFill,
                    (mf , bs) => new System.Windows.Point(),
                    () => mediaFrame.TryGetVisualizationInfo().Resolution);

                // The item's Title also becomes the header title below.
                var imageItem = _mediaFrameInfoProvider.CreateReportItem(
                    mediaFrame,
                    imageProvider,
                    settings.ReportTitleFormat,
                    settings.ShowFindings);
                var patientInfo = _mediaFrameInfoProvider.GetPatient(
                    mediaFrame.AsEnumerable(),
                    settings.AnonymizePatient);

                var headerFooterInfo = new DefaultHeaderFooterInfo
                {
                    Patient = patientInfo,
                    Practice = _infoProvider.GetPracticeInfo(),
                    Title = imageItem.Title
                };

                // Both callbacks notify the caller first and only then dispose the image provider.
                _reportService.CreateReport(
                    imageItem,
                    headerFooterInfo,
                    ReportTypes.Single,
                    styleID,
                    new ReportLayout(
                        settings.LayoutFormat,
                        settings.TargetSize,
                        settings.DisableHeaderFooter),
                    new ProcessingToken<ReportResult>
                    {
                        OnSuccess =
                            reportResult =>
                            {
                                onReportCreated(reportResult);
                                ((ViewModelBase)imageItem.ImageProvider).Dispose();
                            },
                        OnError = reportResult =>
                        {
                            onReportCreationFailed(reportResult);
                            ((ViewModelBase)imageItem.ImageProvider).Dispose();
                        }
                    });
            }
            catch (Exception ex)
            {
                // Any exception from the copy through the call to CreateReport is handed to the
                // failure callback and not rethrown.
                onReportCreationFailed(ex);
            }
        }
        #endregion

        #region Methods (virtual)

        public override string ToString()
        {
            // Formats Context with its own ToString; a null Context leaves the frame part empty.
            return string.Format("MediaFrameSingleImageReportBuilder: Frame: {0}", Context);
        }

        #endregion
    }
}
