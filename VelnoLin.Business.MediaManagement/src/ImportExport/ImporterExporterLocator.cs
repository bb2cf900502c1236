using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.ImportExport
{
    /// <summary>
    /// Finds the file importers and exporters the import/export modules register in the container: the
    /// importers under the role <see cref="IMediaFileImporter"/>, the exporters under
    /// <see cref="IRasterImageFileExporter"/> or <see cref="IMediaFileExporter"/> (each added to the role,
    /// e.g. with AddToRoles, so that all of them are found).
    /// </summary>
    public class ImporterExporterLocator : IImporterExporterLocator
    {
        private readonly IOwsContainer _container;

        public ImporterExporterLocator(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// The registered importers in the order they were registered; the import tries them in this
        /// order and the first that takes a file handles it.
        /// </summary>
        public IEnumerable<IMediaFileImporter> Importers => _container.ResolveAll<IMediaFileImporter>().Where(importer => importer != null).ToList();

        /// <summary>
        /// The first registered exporter (raster image exporters first) one of whose supported formats has
        /// the file extension (with the dot, case ignored), or null when none writes it.
        /// </summary>
        public object GetExporter(string formatExtension)
        {
            if (string.IsNullOrEmpty(formatExtension))
            {
                return null;
            }

            var rasterImageExporter = _container.ResolveAll<IRasterImageFileExporter>()
                .FirstOrDefault(exporter => Supports(exporter?.GetSupportedFileFormats(), formatExtension));
            if (rasterImageExporter != null)
            {
                return rasterImageExporter;
            }

            return _container.ResolveAll<IMediaFileExporter>()
                .FirstOrDefault(exporter => Supports(exporter?.GetSupportedFileFormats(), formatExtension));
        }

        private static bool Supports(IEnumerable<CodecFileFormat> formats, string formatExtension)
        {
            return formats != null && formats.Any(format =>
                string.Equals(format?.SupportedFormatExtension, formatExtension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
