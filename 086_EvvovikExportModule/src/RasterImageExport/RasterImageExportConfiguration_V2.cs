using System;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.RasterImageExport
{
    /// <summary>
    /// Version 2 for the export module configuration.
    /// </summary>
    public class RasterImageExportConfiguration_V2 : IVersionableConfiguration
    {
        /// <summary>
        /// Путь к папке экспорта.
        /// </summary>
        public string ExportDirectory { get; set; }

        /// <summary>
        /// Включать ли исходные 2D-данные при экспорте.
        /// </summary>
        public bool IncludeRawdataFor2D { get; set; }

        /// <summary>
        /// Format for the export.
        /// </summary>
        public Guid ExportFormatGuid { get; set; }

        /// <summary>
        /// Включать ли анонимизацию при экспорте.
        /// </summary>
        public bool Anonymize { get; set; }

        /// <inheritdoc />
        public string TypeIdentifier => "RasterImageExportConfiguration";
    }
}
