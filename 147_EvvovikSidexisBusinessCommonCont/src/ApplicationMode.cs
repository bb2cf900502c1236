using System;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// How the application was started. In silent mode (started with the control parameter "-silent" ahead of any
    /// command, e.g. "Sidexis3G.exe -silent /import file") it shows no splash screen, no dialogs and no update prompts.
    /// </summary>
    public static class ApplicationMode
    {
        /// <summary>
        /// The control parameter that starts the application in silent mode.
        /// </summary>
        public const string SilentParameter = "-silent";

        private static readonly Lazy<bool> _isSilent = new Lazy<bool>(() => IsSilentCommandLine(Environment.GetCommandLineArgs()));

        /// <summary>
        /// Whether the process was started in silent mode; read once from its command line.
        /// </summary>
        public static bool IsSilent => _isSilent.Value;

        /// <summary>
        /// Whether <paramref name="commandLineArgs"/> (the executable first, as <see cref="Environment.GetCommandLineArgs"/>
        /// gives them) start the silent mode: the first argument after the executable is <see cref="SilentParameter"/>
        /// (in any letter case).
        /// </summary>
        public static bool IsSilentCommandLine(string[] commandLineArgs)
        {
            var first = commandLineArgs?.Skip(1).FirstOrDefault();
            return string.Equals(first?.Trim(), SilentParameter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
