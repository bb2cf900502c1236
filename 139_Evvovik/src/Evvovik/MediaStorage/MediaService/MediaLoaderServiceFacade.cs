/*
 * Serves media volumes from one share as read streams, optionally gzip-compressed on the fly. Each
 * requested path is joined to the share's UNC path and rejected if it resolves outside the share.
 * Plain volumes are read through a DICOM reader stream. XG volumes are first expanded from a
 * descriptor into a file list and then read back to back as one stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// One instance handles all calls concurrently, so its state is limited to readonly fields set
    /// once in the constructor.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single,
                                          ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    public class MediaLoaderServiceFacade : IMediaLoaderService
    {
        private readonly IMediaShare _mediaShare;
        private readonly XGVolumeRepository _xgVolumeRepository;

        public MediaLoaderServiceFacade(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare;
            _xgVolumeRepository = new XGVolumeRepository(mediaShare);
        }

        public Stream LoadVolume(string virtualPath, bool compress)
        {
            Stream stream = new StreamedDcmReader(CombineWithinShare(_mediaShare.UncPath, virtualPath));

            return compress == false ? stream : new GZipOnTheFlyCompressionStream(stream);
        }

        private static string CombineWithinShare(string basePath, string virtualPath)
        {
            string combined = Path.Combine(basePath ?? string.Empty, virtualPath);
            // An empty or null base falls back to the current directory, so the containment check
            // still has a root to compare against.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // The trailing separator stops a sibling such as "media2" from passing as a prefix
            // match of "media".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(combined);
            // A rooted or "..\" path escapes the share and fails here. The unnormalized combined
            // path is what gets returned.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path lies outside the media share.");
            }
            return combined;
        }

        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            return _xgVolumeRepository.TryGetVolumeMainPath(virtualPath, fileType);
        }
        public Stream LoadXGVolume(string volumePath, bool compress)
        {
            // A JFCI blocking header and an uncompressed file cannot exist in the same volume.
            // Therefore we can assume that, whenever found, a JFCC blocking header will be the first one in the list 
            IList<string> volFilePaths = ServerSideXGVolumeProcessing.ParseDescXml(CombineWithinShare(_mediaShare.UncPath, volumePath));
            // First() throws if the descriptor lists no files.
            bool isCompressed = ServerSideXGVolumeProcessing.IsCompressed(volFilePaths.First());
            Stream stream = new MultiFileStream(volFilePaths,isCompressed);

            return compress == false ? stream : new GZipOnTheFlyCompressionStream(stream);
        }

        public string GetXGFbpParamsXml(string volumePath)
        {
            return ServerSideXGVolumeProcessing.GetFbpParamsXml(volumePath);
        }
    }
}
