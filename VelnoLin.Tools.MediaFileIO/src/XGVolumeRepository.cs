using System;
using System.IO;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// Finds the main file of a volume stored in the media share: a volume is either a single file or
    /// a folder holding the volume's files.
    /// </summary>
    public class XGVolumeRepository
    {
        private readonly IMediaShare _mediaShare;

        public XGVolumeRepository(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        /// <summary>
        /// Returns the full path of the volume's main file for <paramref name="virtualPath"/> (relative to
        /// the share): the file itself if it exists; for a folder the first file (by name) whose extension
        /// is <paramref name="fileType"/> (with or without dot, case-insensitive), or the folder's
        /// "desc.xml". Null if nothing matches or the path leaves the share.
        /// </summary>
        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            if (string.IsNullOrEmpty(virtualPath))
                return null;
            var root = Path.GetFullPath(string.IsNullOrEmpty(_mediaShare.UncPath) ? "." : _mediaShare.UncPath);
            var fullPath = Path.GetFullPath(Path.Combine(root, virtualPath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return null;

            if (File.Exists(fullPath))
                return fullPath;
            if (!Directory.Exists(fullPath))
                return null;

            var extension = string.IsNullOrEmpty(fileType) ? null : "." + fileType.TrimStart('.');
            var files = Directory.GetFiles(fullPath).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            var main = extension == null ? null : files.FirstOrDefault(f => string.Equals(Path.GetExtension(f), extension, StringComparison.OrdinalIgnoreCase));
            return main ?? files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), "desc.xml", StringComparison.OrdinalIgnoreCase));
        }
    }
}
