/*
 * Checks a media folder and name, classifies the combined path as a directory, a file or missing,
 * and deletes the media according to that recorded classification. ValidateInputMedia feeds
 * GetMediaExistenceInfo and wraps the result in SlidaMediaInfo, which DeleteSourceMedia later
 * reads. Deletion relies on that stored state rather than checking the disk again.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Evvovik.Sidexis.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.FileHandling.SlidaMedia
{
    public abstract class SlidaMediaProvider
    {
        public static SlidaMediaInfo ValidateInputMedia(string mediaPath, string mediaName)
        {
            if (string.IsNullOrEmpty(mediaPath))
            {
                throw new ArgumentException("Please provide a valid path to slida media.");
            }
            // Only the folder must exist. The media itself may be missing, which is reported as
            // MediaDoesNotExist rather than raised as an error.
            if (!Directory.Exists(mediaPath))
            {
                throw new ArgumentException(
                    $"The provided slida media path does not exist. Media path='{mediaPath}'.");
            }
            if (string.IsNullOrEmpty(mediaName))
            {
                throw new ArgumentException("Please provide a valid slida media name.");
            }

            var mediaExistenceInfo = GetMediaExistenceInfo(Path.Combine(mediaPath, mediaName));

            return new SlidaMediaInfo(mediaPath, mediaName, mediaExistenceInfo);
        }
        
        public static MediaExistenceInfo GetMediaExistenceInfo(string fullPathToMedia)
        {
            // The directory check runs first. A path naming neither a file nor a folder yields
            // MediaDoesNotExist.
            if (Directory.Exists(fullPathToMedia))
            {
                return MediaExistenceInfo.MediaIsDirectory;
            }
            if (File.Exists(fullPathToMedia))
            {
                return MediaExistenceInfo.MediaIsFile;
            }

            return MediaExistenceInfo.MediaDoesNotExist;
        }

        public static void DeleteSourceMedia(SlidaMediaInfo mediaInfo)
        {
            var mediaExistenceInfo = mediaInfo.MediaExistenceInfo;
            switch (mediaExistenceInfo)
            {
                case MediaExistenceInfo.MediaDoesNotExist:
                    return;

                case MediaExistenceInfo.MediaIsFile:
                    File.Delete(mediaInfo.MediaFullPathAndName);
                    return;

                case MediaExistenceInfo.MediaIsDirectory:
                    // The recursive flag removes the folder together with all its contents.
                    Directory.Delete(mediaInfo.MediaFullPathAndName, true);
                    return;

                default:
                    throw new ArgumentOutOfRangeException(nameof(mediaInfo), mediaInfo, null);
            }
        }
    }
}
