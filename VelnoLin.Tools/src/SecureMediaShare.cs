using System;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// The secure media share (SPData) that MediaShare.config in the program folder names; the file is read when the
    /// share's path is first needed.
    /// </summary>
    public class SecureMediaShare : ISecureMediaShare
    {
        private readonly Lazy<string> _uncPath;

        public SecureMediaShare()
            : this(() => MediaShareConfiguration.Load(MediaShareConfiguration.DefaultFilePath))
        {
        }

        private SecureMediaShare(Func<MediaShareConfiguration> configuration)
        {
            // A failed read is not kept: the file is read again on the next use (installation may write it later).
            _uncPath = new Lazy<string>(() => configuration().GetRequiredSecureUncPath(), LazyThreadSafetyMode.PublicationOnly);
        }

        /// <summary>The secure media share that the given configuration names.</summary>
        public static SecureMediaShare FromConfiguration(MediaShareConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            return new SecureMediaShare(() => configuration);
        }

        public string UncPath => _uncPath.Value;
    }
}
