using System.IO;
using System.Reflection;

namespace Evvovik.Sidexis.Business.Common.Contracts.Help
{
    /// <summary>
    /// Provides information about the Sidexis quick guide document.
    /// </summary>
    public static class QuickGuide
    {
        /// <summary>
        /// Gets the full qualified filename of the Sidexis quickguide document.
        /// </summary>
        public static string QuickGuideFilename
        {
            get 
            {
                // GetEntryAssembly is null when called from unmanaged hosts, which makes this
                // throw; the relative fallback only covers a null directory name.
                var baseDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return baseDir == null ? @"QuickGuide\Quickguide.pdf" : Path.Combine(baseDir, @"QuickGuide\Quickguide.pdf"); 
            }
        }

    }
}
