using System;
using System.IO;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// The media share (PData) that MediaShare.config in the program folder names; the file is read when the
    /// share's path is first needed.
    /// </summary>
    public class MediaShare : IMediaShare
    {
        /// <summary>The folder on the share that acquisitions keep their temporary data in.</summary>
        public const string AcquisitionTempFolderName = "Temp";

        private readonly Lazy<string> _uncPath;

        public MediaShare()
            : this(() => MediaShareConfiguration.Load(MediaShareConfiguration.DefaultFilePath))
        {
        }

        private MediaShare(Func<MediaShareConfiguration> configuration)
        {
            // A failed read is not kept: the file is read again on the next use (installation may write it later).
            _uncPath = new Lazy<string>(() => configuration().GetRequiredUncPath(), LazyThreadSafetyMode.PublicationOnly);
        }

        /// <summary>The media share that the given configuration names.</summary>
        public static MediaShare FromConfiguration(MediaShareConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            return new MediaShare(() => configuration);
        }

        public string UncPath => _uncPath.Value;

        public string GetAcquisitionTempDirectory()
        {
            return Path.Combine(UncPath, AcquisitionTempFolderName);
        }
    }
}
