/*
 * Turns the frames of a media workspace into an image report and passes the outcome to the
 * caller's callbacks. BuildReport picks the maximized frame of a light desk workspace if there is
 * one, otherwise all of the workspace's frames. When overlays must be removed, scales forced
 * visible or mirroring shown, it works on copies so the live frames are left unchanged. It then
 * frames all chosen frames in one region of interest, wraps each in image providers positioned
 * against that region, and hands them to the report service. The providers are disposed once the
 * service reports success or failure.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Resources;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using Evvovik.Reporting.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Media.MediaFrame;
using ReportResult = Evvovik.Sidexis.Business.Common.Contracts.Reporting.ReportResult;

namespace Evvovik.Reporting
{
	/// <summary>
	/// Default implementation of the <see cref="IReportBuilderInternal{T}"/> interface for media workspaces.
	/// </summary>
	public class MediaWorkspaceReportBuilder : IReportBuilderInternal<IMediaWorkspaceModel>
	{
		#region Fields
		/// <summary>
		/// Holds the report information provider.
		/// </summary>
		readonly GeneralReportInfoProvider _infoProvider;
		/// <summary>
		/// Holds the report information provider.
		/// </summary>
		readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
		/// <summary>
		/// Holds the report service.
		/// </summary>
		readonly IReportService _reportService;
		/// <summary>
		/// Holds the frame renderer.
		/// </summary>
		readonly IMediaFrameModelRenderService _renderService;
		/// <summary>
		/// Holds the frame factory used to create copies of suppoted frame instances.
		/// </summary>
		readonly ISidexisMediaFrameFactory _frameFactory;
		/// <summary>
		/// Holds the data source.
		/// </summary>
		IMediaWorkspaceModel _context;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the media workspace.
		/// </summary>
		public IMediaWorkspaceModel Context
		{
			get => _context;
			set => _context = value;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Builds a report based on the specified settings.
		/// </summary>
		/// <param name="settings">The build settings.</param>
		/// <param name="styleID">The style identifier.</param>
		/// <param name="onReportCreated">Is called after the report has been created.</param>
		/// <param name="onReportCreationFailed">Is called after the report creation has failed.</param>
		public void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated, Action<Exception> onReportCreationFailed)
		{
			// Context must be set before calling: it is read here, outside the try block, so a
			// failure at this point reaches the caller rather than onReportCreationFailed.
			var maximizableFrameHost = Context as IMaximizableFrameHost;
			List<IMediaFrameModel> frames = maximizableFrameHost?.MaximizedFrame is not null && maximizableFrameHost is ILightDeskWorkspacePublicModel
					? [maximizableFrameHost.MaximizedFrame]
					: [.. Context.MediaFrames];

			// Panorama inspector frames never appear in the report.
			_ = frames.RemoveAll(mediaFrame => mediaFrame is IMediaFramePanoramaInspectorModel);

			try
			{
				// A frame counts as mirrored when it exposes a non-null Mirroring; frames without
				// data filter parameters count as not mirrored.
				bool isAnyFrameMirrored = frames.Any(frame => (frame as IHandlesDataFilterParameter)?.Mirroring is not null);

				// The original frames are used only when nothing about them must change; in every
				// other case each frame is copied and only the copies are altered.
				List<IMediaFrameModel> itemsToReport = (settings.ShowOverlays && !settings.EnsureScales && !isAnyFrameMirrored)
					? frames
					: frames.Select(mediaFrame =>
					{
						//update frame references and DataFilterParameter of the copy
						IMediaFrameModel clonedMediaFrame = _frameFactory.Copy(mediaFrame);
						MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(mediaFrame, clonedMediaFrame);
						if (!settings.ShowOverlays)
						{
							MediaFrameReportingHelper.RemoveOverlays(clonedMediaFrame);
						}
						if (settings.EnsureScales)
						{
							// Forces every scale annotation on the copy to be visible.
							clonedMediaFrame.Annotations.OfType<IScaleAnnotationModel>().ForEach(scaleAnnotation => scaleAnnotation.IsHidden = false);
						}
						if (isAnyFrameMirrored)
						{
							// This applies to all copies as soon as any one frame is mirrored,
							// including frames that are not mirrored themselves.
							clonedMediaFrame.Annotations.OfType<IMirroringAnnotationModel>().ForEach(mirroringAnnotation =>
							{
								mirroringAnnotation.UseHighContrastIcons = true;
								mirroringAnnotation.IsHidden = false;
							});
						}
						return clonedMediaFrame;
					}).ToList();

				itemsToReport.ForEach(frame => Assertion.IsTrue(frame.MediaRoot.IsLoaded, "MediaRoot must be loaded!"));

				// Without an explicit ROI, the bounding box of all frames is used; for example,
				// frames at (0,0,100,50) and (100,0,100,80) give a ROI from (0,0) to (200,80). An
				// empty frame list gives a unit rectangle.
				Rect roi = settings.ROI ?? (itemsToReport.Any() ? new Rect(new Point(itemsToReport.Min(mediaFrame => mediaFrame.X), itemsToReport.Min(mediaFrame => mediaFrame.Y)), new Point(itemsToReport.Max(mediaFrame => mediaFrame.X + mediaFrame.Width), itemsToReport.Max(mediaFrame => mediaFrame.Y + mediaFrame.Height))) : new Rect(0d, 0d, 1d, 1d));
				if (settings.LayoutFormat == ReportLayoutFormats.Auto)
				{
					// Equal sides choose Landscape; the 200 by 80 example above also gives
					// Landscape.
					settings.LayoutFormat = roi.Width < roi.Height ? ReportLayoutFormats.Portrait : ReportLayoutFormats.Landscape;
				}

				ReportPatientInfo patient = _mediaFrameInfoProvider.GetPatient(itemsToReport, settings.AnonymizePatient);

				// Each item's relative size is the frame's share of the ROI, e.g. 100/200 = 0.5
				// wide and 80/80 = 1 high.
				List<ImageReportInfoItem> imageItems = itemsToReport.Select(frame =>
					_mediaFrameInfoProvider.CreateReportItem(
						frame,
						new WorkspaceImageProvider(new Size(frame.Width / roi.Width, frame.Height / roi.Height),
							(actualSize, availableWorkspaceSize, innerPosition) =>
							{
								if (settings.Center)
								{
									// The ROI is scaled by the same factor as the frame, and the
									// offset then centres the scaled ROI in the available
									// workspace area.
									Size scaledRoiSize = roi.Size.Multiply(actualSize.Width / frame.Width);
									innerPosition.Offset((availableWorkspaceSize.Width - scaledRoiSize.Width) / 2d, (availableWorkspaceSize.Height - scaledRoiSize.Height) / 2d);
								}
								return innerPosition;
							},
							new MediaFrameImageProvider(frame,
								_renderService.TryGetRenderer(frame), settings.TargetDPI, false,
								(mediaFrame, actualSize) => new Point((mediaFrame.X - roi.X) * (actualSize.Width / mediaFrame.Width), (mediaFrame.Y - roi.Y) * (actualSize.Width / mediaFrame.Width)),
								null)),
						settings.ImageTitleFormat,
						settings.ShowFindings
					)).ToList();

				DefaultHeaderFooterInfo headerFooterInfo = new() { Patient = patient, Practice = _infoProvider.GetPracticeInfo() };
				var type = ReportTypes.Std;
				var layout = new ReportLayout(settings.LayoutFormat, settings.TargetSize, settings.DisableHeaderFooter);
				_reportService.CreateReport(imageItems, headerFooterInfo, type, styleID, layout, new ProcessingToken<ReportResult>
				{
					OnSuccess = reportResult =>
					{
						// The callback runs before disposal, so it can still use the image
						// providers.
						onReportCreated(reportResult);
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
				// Exceptions raised while preparing the report are passed to the failure callback
				// instead of propagating.
				onReportCreationFailed(ex);
			}
		}
		#endregion

		#region ToString
		/// <inheritdoc />
		public override string ToString()
		{
			// Formats the context through the F string extension.
			return $"{nameof(MediaWorkspaceReportBuilder)}: " + "Workspace: {0}".F(Context);
		}
		#endregion
	}
}
