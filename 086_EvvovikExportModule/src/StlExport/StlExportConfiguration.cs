using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.StlExport
{
    /// <summary>
    /// Configuration for STL exporter.
    /// </summary>
    public class StlExportConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Export directory on disk.
        /// </summary>
        public string ExportDirectory { get; set; }

        /// <summary>
        /// <c>true</c> to anonymize STL models.
        /// </summary>
        public bool Anonymize { get; set; }

        /// <summary>
        /// Whether to export as ASCII instead of binary.
        /// </summary>
        public bool AsciiStl { get; set; }

        /// <summary>
        /// Identifier that classifies the type.
        /// </summary>
        public string TypeIdentifier { get; } = "StlExportConfiguration";
    }
}
