using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Export
{
    /// <summary>
    /// Get the exporters first and pass one of them back to ExportReport, because the gateway
    /// identifies the exporter by its Name.
    /// </summary>
    public interface IReportExportGateway
    {
        /// <summary>
        /// Returns the dicom report exporters.
        /// </summary>
        /// <returns>a collection of Report exporters as a <see cref="IEnumerable{T}"/> of <see cref="DicomReportExporter"/>.</returns>
        /// <remarks>The result is a copy of the internally stored values.</remarks>
        IEnumerable<DicomReportExporter> GetDicomReportExporters();

        /// <summary>
        /// Exports a report.
        /// </summary>
        /// <param name="reportExporter">
        /// The report exporter to be called. Will be called with the <see cref="DicomReportExporter.Name"/>
        /// of the items retrieved from <see cref="GetDicomReportExporters"/>.
        /// </param>
        /// <param name="dicomExportableReport">The object containing the data to be exported.</param>
        void ExportReport(DicomReportExporter reportExporter, DicomExportableReport dicomExportableReport);
    }
}
