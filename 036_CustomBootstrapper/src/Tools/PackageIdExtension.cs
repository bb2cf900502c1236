/*
 * Defines two special package ids and string extensions that test a package id against each of
 * them with an exact, case-sensitive ordinal comparison.
 */
namespace CustomBootstrapper.Tools
{
    public static class PackageIdExtension
    {
        public const string RestartRequiredChecker = "RestartRequiredChecker";

        internal static bool IsRestartRequiredChecker(this string packageId) =>
            packageId.Equals(RestartRequiredChecker);

        public const string ChainKeepAlive = "ChainKeepAlive";
        
        internal static bool IsChainKeepAlive(this string packageId) =>
            packageId.Equals(ChainKeepAlive);
    }
}
