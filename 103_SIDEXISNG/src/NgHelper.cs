using System;

namespace SIDEXISNG
{
    /// <summary>
    /// Path helpers of the options manager.
    /// </summary>
    public static class NgHelper
    {
        /// <summary>
        /// <paramref name="path"/> with exactly one trailing backslash added when it has none; null stays null.
        /// </summary>
        public static string EnsurePostfixBackSlash(string path)
        {
            if (path == null)
            {
                return null;
            }

            return path.EndsWith("\\", StringComparison.Ordinal) ? path : path + "\\";
        }
    }
}
