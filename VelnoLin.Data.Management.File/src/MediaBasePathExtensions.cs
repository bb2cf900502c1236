using System;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Where a medium's file lies on the media share (PDATA).
    /// </summary>
    public static class MediaBasePathExtensions
    {
        /// <summary>
        /// The medium's file path relative to the media share root; empty when the record names none.
        /// </summary>
        public static string GetFilePath(this MediaBaseDto mediaBaseDto)
        {
            if (mediaBaseDto == null)
                throw new ArgumentNullException(nameof(mediaBaseDto));

            return mediaBaseDto.FilePath ?? string.Empty;
        }
    }
}
