/*
 * Bridges API report export to the installed report export plugins. GetDicomReportExporters
 * describes each plugin as a DicomReportExporter. ExportReport finds the plugin again by name,
 * converts the preview and every page into raster images, and passes the report to it. The name is
 * the only link between a descriptor and its plugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Common.V2.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Export;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class ReportExportGateway : IReportExportGateway
    {
        private readonly IExportPluginsFactory _exportPluginsFactory;

        public ReportExportGateway(IExportPluginsFactory exportPluginsFactory)
        {
            _exportPluginsFactory = exportPluginsFactory;
        }

        public IEnumerable<DicomReportExporter> GetDicomReportExporters()
        {
            // The Select is lazy: the plugin list is read and the icon bitmaps are created each
            // time the result is enumerated, not when this method returns.
            return _exportPluginsFactory.GetReportExportPlugins().Select(reportExportPlugin => new DicomReportExporter(
                        reportExportPlugin.Name,
                        reportExportPlugin.Heading,
                        reportExportPlugin.Description,
                        new BitmapImage(reportExportPlugin.ExportIcon),
                        reportExportPlugin.ToolTip));
        }

        public void ExportReport(DicomReportExporter reportExporter, DicomExportableReport dicomExportableReport)
        {
            // Names are compared with ordinal string equality. If several plugins share a name,
            // the first one is used.
            var reportExportPlugin = _exportPluginsFactory.GetReportExportPlugins().FirstOrDefault(plugin => plugin.Name == reportExporter.Name);
            if (reportExportPlugin == null)
            {
                throw new ArgumentException($"The dicom report exporter '{reportExporter.Name}' to perform the dicom report was not found.");
            }

            // The physical pixel size is read from each source bitmap and passed into the
            // converted image, so the scale information is kept through the conversion.
            var previewPixelSizeX = dicomExportableReport.PreviewIcon.GetPhysicalPixelSizeX();
            var previewPixelSizeY = dicomExportableReport.PreviewIcon.GetPhysicalPixelSizeY();
            var previewIcon = new OwsBitmapSource(dicomExportableReport.PreviewIcon, previewPixelSizeX, previewPixelSizeY).ToOwsRasterImage();
            var thumb = new ExportableReport
            (
                previewIcon,
                dicomExportableReport.Pages.Select(bitmapSource => new OwsBitmapSource(
                    bitmapSource, bitmapSource.GetPhysicalPixelSizeX(), bitmapSource.GetPhysicalPixelSizeY()
                    ).ToOwsRasterImage()),
                dicomExportableReport.Metadata
            );
            reportExportPlugin.ExportReport(thumb);
        }
    }
}
