using System.IO;
using System.Reflection;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Help
{
    public static class Help
    {
        public static string HelpFilename
        {
            get
            {
                // GetEntryAssembly returns null when called from unmanaged hosts; a null directory
                // falls back to a relative path.
                var directory = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
                return directory == null ? @"Help\Sidexis 4.pdf" : Path.Combine(directory, @"Help\Sidexis 4.pdf");
            }
        }

        public static string OnlineHelpUrl => Resources.Help_SidexisManualOnlineUrl;

        /// <summary>
        /// Help keyword of the print preview; empty like the other views' keywords, so the manual opens at its start.
        /// </summary>
        public static string PrintMediaPreviewHelpTopic => string.Empty;
    }
}
