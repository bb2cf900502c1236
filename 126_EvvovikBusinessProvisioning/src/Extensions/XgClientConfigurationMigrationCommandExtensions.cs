/*
 * Checks a migration command before use: the migration tool file must exist, and the path and URL
 * fields must not be null or whitespace.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.IO;

namespace Evvovik.Business.Provisioning.Extensions
{
    public static class XgClientConfigurationMigrationCommandExtensions
    {
        public static void Assert(this XgClientConfigurationMigrationCommand request)
        {
            // The command itself is checked first, because every later check reads one of its
            // properties.
            Assertion.NotNull(request, () => request);
            // File.Exists is false for a directory, for a missing file, and for a null or empty
            // path.
            Assertion.IsTrue(File.Exists(request.MigrationTool), $"'{request.MigrationTool}' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.NewSidexisPath, () => request.NewSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.OldSidexisPath, () => request.OldSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.PdataPath, () => request.PdataPath);
            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
        }
    }
}
