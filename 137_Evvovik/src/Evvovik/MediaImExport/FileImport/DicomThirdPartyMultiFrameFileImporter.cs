/*
 * Offers generic DICOM multi-frame files as media by handing all parsing to a ThirdPartyReader
 * that each importer creates once and reuses on every call. TryGetMediaInfo filters by extension,
 * asks the reader for descriptions of the single path, and converts the result through
 * ThirdPartyVolumeHelpers. A null at any step lets other importers try the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;


namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// supports generic dicom enhanced multi frame file format
    /// </summary>
    public class DicomThirdPartyMultiFrameFileImporter : IMediaFileImporter
    {
        private readonly ThirdPartyReader _thirdPartyReader;

        public DicomThirdPartyMultiFrameFileImporter()
        {
            _thirdPartyReader = new ThirdPartyReader();
        }

        public bool CanFilesBeDirectoryMonitored => true;

        public List<string> GetSupportedFileExtensions()
        {
            return [".dcm"];
        }

        public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = TryGetMediaInfo(streamProvider);
            return mediaInfo != null ? new SingleMediaInfoSource(mediaInfo) : null;
        }

        private MediaInfo TryGetMediaInfo(IStreamProvider streamProvider)
        {
            // The extension test ignores case, so .DCM passes; any other file returns null before
            // the reader opens it.
            if (!string.Equals(Path.GetExtension(streamProvider.Filepath), ".dcm", System.StringComparison.OrdinalIgnoreCase))
                return null;
            MediaDescription[] mediaDescriptions = _thirdPartyReader.GetMediaDescription([streamProvider.Filepath]);
            if (!mediaDescriptions.Any())
                return null;

            // Single throws if the reader returns more than one description, so only a result with
            // exactly one description is converted.
            return ThirdPartyVolumeHelpers.ToMediaInfo(_thirdPartyReader, mediaDescriptions.Single());
        }
    }
}
