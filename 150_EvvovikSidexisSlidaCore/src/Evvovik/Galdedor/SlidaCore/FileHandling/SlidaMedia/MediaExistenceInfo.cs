/*
 * Classifies a media path as missing, a regular file, or a directory.
 */
namespace Evvovik.Sidexis.SlidaCore.FileHandling.SlidaMedia
{
    public enum MediaExistenceInfo
    {
        /// <summary>
        /// Value 0, so default(MediaExistenceInfo) means the media does not exist.
        /// </summary>
        MediaDoesNotExist,
        MediaIsFile,
        MediaIsDirectory
    }
}
