using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Export
{
    /// <summary>
    /// This describes one report exporter as returned by
    /// IReportExportGateway.GetDicomReportExporters. The gateway matches exporters by Name, so Name
    /// should be unique among the exporters. Every property is read-only after construction.
    /// </summary>
    public class DicomReportExporter
    {
        /// <summary>
        /// Initializes a report exporter
        /// </summary>
        /// <param name="name">the name of the report exporter.</param>
        /// <param name="heading">The heading of the report exporter option.</param>
        /// <param name="description">The description of the report exporter.</param>
        /// <param name="exportIcon">An icon to use for displaying an option of the report exporter.</param>
        /// <param name="tooltip">The short tooltip of the  report exporter.</param>
        public DicomReportExporter(string name, string heading, string description, BitmapSource exportIcon, string tooltip)
        {
            // The order of the arguments here is name, heading, description, icon and tooltip,
            // which is not the order used by ExportConfiguration. Keep this in mind when switching
            // between the two.
            Name = name;
            Heading = heading;
            Description = description;
            ExportIcon = exportIcon;
            Tooltip = tooltip;
        }

        /// <summary>
        /// Gets the name of the report exporter.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the heading of the report exporter.
        /// </summary>
        public string Heading { get; }

        /// <summary>
        /// Gets the description of the report exporter.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets an icon to use for displaying an option of the report exporter.
        /// </summary>
        public BitmapSource ExportIcon { get; }

        /// <summary>
        /// Gets the tooltip of the report exporter.
        /// </summary>
        public string Tooltip { get; }
    }
}
