/*
 * Builds a single-image report from a media frame set in Context. BuildReport gets a frame from
 * the factory's Copy of Context and adjusts it: it shows the complete ROI, optionally removes
 * overlays and unhides scales, and always shows mirroring icons. It also resolves an automatic
 * layout from the frame's aspect. The resulting image item, header/footer info and layout go to
 * the report service. Results come back through a processing token whose callbacks notify the
 * caller and then dispose the image provider.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using System;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.Reporting
{
  public class MediaFrameSingleImageReportBuilder : IReportBuilderInternal<IMediaFrameModel>
  {
    #region Members

    #region Injected

    private readonly GeneralReportInfoProvider _infoProvider;
    private readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
    private readonly IReportService _reportService;
    private readonly IMediaFrameModelRenderService _renderService;
    private readonly ISidexisMediaFrameFactory _frameFactory;
    private readonly IUIDispatcherContext _dispatcherContext;

    #endregion Injected

    #endregion Members

    #region Constructor

    public MediaFrameSingleImageReportBuilder(GeneralReportInfoProvider infoProvider,
      MediaFrameReportInfoProvider mediaFrameReportInfoProvider, IReportService reportService, IMediaFrameModelRenderService renderService, 
      ISidexisMediaFrameFactory frameFactory, IUIDispatcherContext dispatcherContext)
    {
      _infoProvider = infoProvider;
      _mediaFrameInfoProvider = mediaFrameReportInfoProvider;
      _reportService = reportService;
      _renderService = renderService;
      _frameFactory = frameFactory;
      _dispatcherContext = dispatcherContext;
    }

    #endregion Constructor

    #region Properties

    public IMediaFrameModel Context { get; set; }

    #endregion Properties

    #region IReportBuilder

    public void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated,
      Action<Exception> onReportCreationFailed)
    {
      // A null Context throws here, before the try block, so that case never reaches
      // onReportCreationFailed.
      Assertion.IsTrue(Context.MediaRoot.IsLoaded, "MediaRoot must be loaded!");

      try
      {
        // Every adjustment below is made on mediaFrame. Context is used again only as the source
        // argument of the Invisible-style hack.
        var mediaFrame = _frameFactory.Copy(Context);

        // The pattern match fails for null or for any styleID that is not a ReportStyles value, so
        // only ReportStyles.Invisible runs the hack.
        if (styleID is ReportStyles reportStyle && reportStyle == ReportStyles.Invisible)
        {
          MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(Context, mediaFrame);
        }

        MediaFrameReportingHelper.ShowCompleteRoi(mediaFrame, _dispatcherContext);

        // Overlays stay unless the settings turn them off. Scale annotations are forced visible
        // only when EnsureScales is set.
        if (!settings.ShowOverlays)
        {
            MediaFrameReportingHelper.RemoveOverlays(mediaFrame);
        }

        if (settings.EnsureScales)
        {
          mediaFrame.Annotations.OfType<IScaleAnnotationModel>().ForEach(scaleAnnotation => scaleAnnotation.IsHidden = false);
        }

        // Mirroring annotations are unhidden with high-contrast icons whatever the settings say.
        mediaFrame.Annotations.OfType<IMirroringAnnotationModel>().ForEach(mirroringAnnotation =>
        {
            mirroringAnnotation.UseHighContrastIcons = true;
            mirroringAnnotation.IsHidden = false;
        });

        // A 1200x1600 frame becomes Portrait. A square frame becomes Landscape because the
        // comparison is strict. The resolved value is what the ReportLayout below receives.
        if (settings.LayoutFormat == ReportLayoutFormats.Auto)
        {
          settings.LayoutFormat = mediaFrame.Width < mediaFrame.Height ? ReportLayoutFormats.Portrait : ReportLayoutFormats.Landscape;
        }

        // Physical scaling is passed as a bool, the offset callback always returns the origin, and
        // resolution is read from mediaFrame each time the provider asks.
        var imageProvider = new MediaFrameImageProvider(mediaFrame, _renderService.TryGetRenderer(mediaFrame),
            settings.TargetDPI, settings.ScalingMode == ScalingMode.Physical, (mf, bs) => new Point(), () => mediaFrame.Resolution);
        
        var imageItem = _mediaFrameInfoProvider.CreateReportItem(mediaFrame, imageProvider, settings.ReportTitleFormat, settings.ShowFindings);

        // The single frame is wrapped as a sequence for patient lookup and anonymized when the
        // settings request it.
        var patient = _mediaFrameInfoProvider.GetPatient(mediaFrame.AsEnumerable(), settings.AnonymizePatient);

        var headerFooterInfo = new DefaultHeaderFooterInfo {
          Patient = patient,
          Practice = _infoProvider.GetPracticeInfo(),
          Title = imageItem.Title
        };
        var layout = new ReportLayout(settings.LayoutFormat, settings.TargetSize, settings.DisableHeaderFooter);
        // Both callbacks call the caller first and dispose the image provider afterwards, so the
        // provider stays usable while the report service renders.
        var reportBuildToken = new ProcessingToken<ReportResult> {
          OnSuccess = reportResult => {
            onReportCreated(reportResult);
            imageItem.ImageProvider.Dispose();
          },
          OnError = reportResult => {
            onReportCreationFailed(reportResult);
            imageItem.ImageProvider.Dispose();
          }
        };
        _reportService.CreateReport(imageItem, headerFooterInfo, ReportTypes.SingleImageReport, styleID, layout, reportBuildToken);
      }
      catch (Exception ex)
      {
        // Exceptions from frame preparation or from the CreateReport call are handed to the
        // failure callback instead of propagating.
        onReportCreationFailed(ex);
      }
    }

    #endregion IReportBuilder

    #region Public

    public override string ToString()
    {
      return $"{nameof(MediaFrameSingleImageReportBuilder)}: Frame: {Context}";
    }

    #endregion Public
  }
}
