using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.ImportModule.Helper
{
    /// <summary>
    /// Knows which files the registered importers read: the extensions for the file dialog's filters,
    /// and the check whether a dropped or chosen file is worth gathering. Directories are flattened to
    /// the files they contain.
    /// </summary>
    public class FileImportHelper
    {
        /// <summary>
        /// The helper built last and the extensions it found; the static checks read them, so the
        /// check works from the wizard's worker thread without a container.
        /// </summary>
        private static volatile FileImportHelper _current;
        private static volatile string[] _knownExtensions = new string[0];

        private readonly IImporterExporterLocator _importerExporterLocator;

        public FileImportHelper(IImporterExporterLocator importerExporterLocator)
        {
            _importerExporterLocator = importerExporterLocator;
            _knownExtensions = SupportedFileExtensions.ToArray();
            _current = this;
        }

        /// <summary>
        /// Every extension (".png") or file name ("DICOMDIR") an importer reads, in importer order, each
        /// once, ignoring case.
        /// </summary>
        public IEnumerable<string> SupportedFileExtensions
        {
            get
            {
                return _importerExporterLocator.Importers
                    .SelectMany(importer => importer.GetSupportedFileExtensions() ?? new List<string>())
                    .Where(extension => !string.IsNullOrWhiteSpace(extension))
                    .Distinct(StringComparer.InvariantCultureIgnoreCase)
                    .ToList();
            }
        }

        /// <summary>
        /// The filter of all supported files for the file dialog, the extensions joined by "; ", for
        /// example ".bmp; .png; DICOMDIR".
        /// </summary>
        public string GetFileImportFilter()
        {
            return string.Join("; ", SupportedFileExtensions);
        }

        /// <summary>
        /// Replaces each directory by all files below it (subfolders included); files stay as they are.
        /// Paths that are neither are kept, so the caller can report them. Order is kept and each path
        /// is listed once.
        /// </summary>
        public static IList<string> FlattenDirectories(IEnumerable<string> paths)
        {
            var result = new List<string>();
            var seen = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var path in paths ?? Enumerable.Empty<string>())
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                var files = Directory.Exists(path)
                    ? Directory.GetFiles(path, "*", SearchOption.AllDirectories).OrderBy(file => file, StringComparer.InvariantCultureIgnoreCase)
                    : (IEnumerable<string>)new[] { path };

                foreach (var file in files)
                {
                    if (seen.Add(file))
                    {
                        result.Add(file);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True when an importer reads the file by its extension or its whole name. A file without an
        /// extension may be DICOM: it is taken when it lies in a dropped folder, and when it was given
        /// directly only if ".dcm" is read at all.
        /// </summary>
        public static bool HasSupportedFileType(string path, IEnumerable<string> originalPaths)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var extensions = _knownExtensions;

            // Importers registered after the helper was built are picked up once.
            if (extensions.Length == 0 && _current != null)
            {
                extensions = _knownExtensions = _current.SupportedFileExtensions.ToArray();
            }
            var fileName = Path.GetFileName(path);

            if (extensions.Any(extension => extension.Equals(fileName, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            if (!Path.HasExtension(path))
            {
                var givenDirectly = originalPaths != null && originalPaths.Contains(path, StringComparer.InvariantCultureIgnoreCase);
                return !givenDirectly || extensions.Any(extension => extension.Equals(".dcm", StringComparison.InvariantCultureIgnoreCase));
            }

            var fileExtension = Path.GetExtension(path);
            return extensions.Any(extension => extension.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
