/*
 * Recognizes a DICOMDIR index file and turns it into one combined media source for import.
 * TryGatherMedia reads the file, returns null for anything that is not a DICOMDIR, and resolves
 * each representative path against the DICOMDIR's own folder into a stream provider that shares
 * one directory-import object. Patient-record entries are read again separately and passed to the
 * third-party importer. Both results go into a MultiMediaInfoSource along with the injected
 * compatible importers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.FileImport.DicomDir;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomDirFileImporter : IMediaFileImporter
    {
        private readonly IList<IMediaDirectoryFileImporter> _dicomDirCompatibleImporters;
        private readonly IThirdPartyImporter _thirdPartyImporter;

        public DicomDirFileImporter(IMediaDirectoryFileImporter[] dicomDirCompatibleImporters, IThirdPartyImporter thirdPartyImporter)
        {
            _dicomDirCompatibleImporters = dicomDirCompatibleImporters;
            _thirdPartyImporter = thirdPartyImporter;
        }

        #region IMediaFileImporter

        public bool CanFilesBeDirectoryMonitored => true;

        /// <summary>
        /// The list holds the bare file name DICOMDIR rather than a dotted extension.
        /// </summary>
        public List<string> GetSupportedFileExtensions() => new List<string>(){"DICOMDIR"};

        public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
        {
            var dicomReader = new DicomReader(streamProvider.Filepath);
            try
            {
                // A null result means the file is not handled here, and the finally block still
                // disposes the reader.
                if (!dicomReader.IsDicomDir())
                {
                    return null;
                }

                var pathPrefix = Path.GetDirectoryName(streamProvider.Filepath);
                var mediaDirectoryImport = dicomReader.GetMediaDirectoryImport(pathPrefix);
                var representativePaths = dicomReader.GetEvvovikRepresentativePaths();
                // Paths are joined with a backslash, so a relative path IMG\1 beside a DICOMDIR in
                // folder D becomes D\IMG\1.
                var streamProviders = representativePaths.Select<string, IDirectoryStreamProvider>(relativePath => new DirectoryStreamProvider(pathPrefix + @"\" + relativePath, mediaDirectoryImport)).ToList();
                var thirdPartyItems = GetThirdPartyItems(streamProvider.Filepath);

                return new MultiMediaInfoSource(streamProviders, _dicomDirCompatibleImporters, thirdPartyItems);
            }
            finally
            {
                if (dicomReader != null)
                {
                    dicomReader.Dispose();
                }
            }
        }

        private IReadOnlyCollection<MediaInfo> GetThirdPartyItems(string filepath)
        {
            var pathPrefix = Path.GetDirectoryName(filepath);
            // Patient records become absolute paths built the same way as in TryGatherMedia.
            var volumes = DicomFileWrapper.DicomDirReader.GetEntries(filepath).Where(entry => entry.ItemType == DicomFileWrapper.DirectoryEntryType.PatientRecord).Select(entry => pathPrefix + "\\" + entry.RelativePath).ToArray();
            return _thirdPartyImporter.GatherThirdPartyVolumes(volumes, false, out var notAddedVolumes);
        }
        #endregion
    }
}
