/*
 * Enumerates outcomes of comparing a server version with a client version.
 */
namespace Sidexis3G.Maintenance.CompatibilityChecker
{
    #region Enumerations

    public enum VersionCompare
    {
        /// <summary>
        /// Zero, the enum's default value, means at least one version is invalid.
        /// </summary>
        AnyVersionIsInvalid = 0,
        VersionsAreEqual = 1,
        ServerIsNewer = 2,
        ClientIsNewer = 3,
    }
    #endregion
}
