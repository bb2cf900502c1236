using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Export
{
    /// <summary>
    /// This holds the data passed to IReportExportGateway.ExportReport. Unlike DicomReportExporter,
    /// its properties can be set after it is built.
    /// </summary>
    public class DicomExportableReport
    {
        /// <summary>
        /// Initializes a report exporter
        /// </summary>
        /// <param name="previewIcon">The preview icon as a <see cref="BitmapSource"/>.</param>
        /// <param name="pages">The pages to export as an enumeration of <see cref="BitmapSource"/>s.</param>
        /// <param name="metadata">The metadata as a file byte array.</param>
        public DicomExportableReport(BitmapSource previewIcon, IEnumerable<BitmapSource> pages, byte[] metadata)
        {
            PreviewIcon = previewIcon;
            // The pages sequence is kept by reference rather than copied, so any deferred query is
            // only run when the exporter enumerates it.
            Pages = pages;
            Metadata = metadata;
        }

        /// <summary>
        /// Gets the preview icon as a <see cref="BitmapSource"/>.
        /// </summary>
        public BitmapSource PreviewIcon { get; set; }

        /// <summary>
        /// Gets the pages to export as an enumeration of <see cref="BitmapSource"/>s.
        /// </summary>
        public IEnumerable<BitmapSource> Pages { get; set; }

        /// <summary>
        /// Gets the metadata as a file byte array.
        /// </summary>
        public byte[] Metadata { get; set; }
    }
}
