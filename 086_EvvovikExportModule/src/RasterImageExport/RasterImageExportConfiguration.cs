/*
 * Holds the settings a raster image export needs: the target directory, the identifier of the
 * chosen export format and whether to anonymize. It is exposed as a versionable configuration
 * object.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.RasterImageExport
{
    public class RasterImageExportConfiguration : IVersionableConfiguration
    {
        private string _exportDirectory;
        private System.Guid _exportFormatGuid;
        private bool _anonymize;

        public string ExportDirectory
        {
            get => _exportDirectory;
            set => _exportDirectory = value;
        }

        public System.Guid ExportFormatGuid
        {
            get => _exportFormatGuid;
            set => _exportFormatGuid = value;
        }

        public bool Anonymize
        {
            get => _anonymize;
            set => _anonymize = value;
        }

        /// <summary>
        /// Constant identifier that IVersionableConfiguration requires; it does not depend on any
        /// field values.
        /// </summary>
        public string TypeIdentifier => "RasterImageExportConfiguration";
    }
}
