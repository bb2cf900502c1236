using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// An export plug-in that exports reports; kept apart from the exports of the overview.
    /// </summary>
    public interface IReportExportPlugin : IExportPlugin
    {
        /// <summary>
        /// Exports the report.
        /// </summary>
        void ExportReport(ExportableReport report);
    }

    /// <summary>
    /// A report as the report export plug-ins take it: its preview icon, its pages and its metadata.
    /// </summary>
    public sealed class ExportableReport
    {
        public ExportableReport(OwsRasterImage previewIcon, IEnumerable<OwsRasterImage> pages, byte[] metadata)
        {
            PreviewIcon = previewIcon;
            Pages = pages;
            Metadata = metadata;
        }

        public OwsRasterImage PreviewIcon { get; }

        public IEnumerable<OwsRasterImage> Pages { get; }

        public byte[] Metadata { get; }
    }
}
