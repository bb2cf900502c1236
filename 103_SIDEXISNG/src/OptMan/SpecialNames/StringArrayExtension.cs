/*
 * Tests whether a split string array holds exactly two parts with a non-empty second part.
 */
using VelnoLin.Common;

namespace SIDEXISNG.OptMan.SpecialNames
{
    internal static class StringArrayExtension
    {
        internal static bool IsValidKeyValuePair(this string[] kvp)
        {
            return kvp != null && kvp.Length == 2 && kvp[1] != string.Empty;
        }
    }
}
