/*
 * Holds a nullable flag for whether XG migration was required.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Installation
{
    public interface IInstallationInfoProvider
    {
        bool? WasXgMigrationRequired { get; set; }
    }
}
