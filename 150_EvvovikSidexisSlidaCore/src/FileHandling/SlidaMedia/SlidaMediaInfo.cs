/*
 * Immutable record of a media file's folder, name and existence info, set once in the constructor
 * and exposed read-only.
 */
using System.IO;

namespace Evvovik.Sidexis.SlidaCore.FileHandling.SlidaMedia
{
    public class SlidaMediaInfo
    {
        private readonly string pathToMedia;
        private readonly string mediaName;
        private readonly MediaExistenceInfo mediaExistenceInfo;

        public SlidaMediaInfo(string pathToMedia, string mediaName, MediaExistenceInfo mediaExistenceInfo)
        {

            this.pathToMedia = pathToMedia;
            this.mediaName = mediaName;
            this.mediaExistenceInfo = mediaExistenceInfo;
        }

        public string PathToMedia
        {
            get { return this.pathToMedia; }
        }

        public string MediaName
        {
            get { return this.mediaName; }
        }

        public string MediaFullPathAndName
        {
            // Computed on each read; Path.Combine throws on a null part, and if MediaName is a
            // rooted path it returns MediaName alone, ignoring PathToMedia.
            get { return Path.Combine(this.PathToMedia, this.MediaName); }
        }
        
        public MediaExistenceInfo MediaExistenceInfo
        {
            get { return this.mediaExistenceInfo; }
        }
    }
}
