using System;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Paths of the files that belong to a medium on the media share (relative to its root).
    /// </summary>
    public static class MediaBasePathExtensions
    {
        /// <summary>
        /// Extension of the DICOM snapshot file kept beside a medium's main file or folder.
        /// </summary>
        public const string SnapshotFileExtension = ".dcm";

        /// <summary>
        /// The medium's DICOM snapshot: its file path (a trailing separator of a folder dropped)
        /// followed by ".dcm", e.g. "P_12\Volume_3" gives "P_12\Volume_3.dcm".
        /// </summary>
        public static string BuildSnapshotPath(this MediaBaseDto mediaBaseDto)
        {
            if (mediaBaseDto == null)
                throw new ArgumentNullException(nameof(mediaBaseDto));
            if (string.IsNullOrEmpty(mediaBaseDto.FilePath))
                throw new InvalidOperationException($"The medium with Guid '{mediaBaseDto.Guid}' has no file path.");

            return mediaBaseDto.FilePath.TrimEnd('\\', '/') + SnapshotFileExtension;
        }
    }
}
