/*
 * Maps the SQL Server provisioning model to and from its restart DTO, fills it with defaults or
 * with values from environment detection, and derives connection and credential info objects from
 * it. CopyTo and ToSqlServerProvisioningRestartDto move the same set of fields in opposite
 * directions. Both credential arrays are converted element by element in each direction.
 * PopulateBy is meant to run on top of InitWithDefaultValues: it overwrites the host, port and
 * previous seed credentials, and it replaces the backup share path only when one was detected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
using VelnoLin.Tools.Assertions;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Extensions
{
    public static class SqlServerProvisioningModelExtensions
    {
        /// <summary>
        /// Writes into the target model the caller passes in and returns that same object, so calls
        /// can be chained. IsSqlServerOnSidexisServer is not part of the DTO and is left as it was.
        /// If either credential array in the source is null, Select throws.
        /// </summary>
        public static SqlServerProvisioningModel CopyTo(
            this SqlServerProvisioningRestartDto source, SqlServerProvisioningModel targetModel)
        {
            targetModel.SqlServerHostName = source.SqlServerHostName;
            targetModel.SqlServerInstanceName = source.SqlServerInstanceName;
            targetModel.SqlServerInstancePort = source.SqlServerInstancePort;
            targetModel.SqlServerSeedAdminUserName = source.SqlServerSeedAdminUserName;
            targetModel.SqlServerSeedAdminUserPassword = source.SqlServerSeedAdminUserPassword;
            targetModel.PreviousSeedUserName = source.PreviousSeedUserName;
            targetModel.PreviousSeedPassword = source.PreviousSeedPassword;
            targetModel.RestartSqlServerInstanceTimeoutInSec = source.RestartSqlServerInstanceTimeoutInSec;
            targetModel.SidexisDbBackupShareLocalPath = source.SidexisDbBackupShareLocalPath;
            targetModel.SidexisDbBackupShareNtfsCredentials = source.SidexisDbBackupShareNtfsCredentials
                .Select(credential => credential.ToShareCredentialDescriptor())
                .ToArray();
            targetModel.SidexisDbBackupShareNetCredentials = source.SidexisDbBackupShareNetCredentials
                .Select(credential => credential.ToShareCredentialDescriptor())
                .ToArray();
            targetModel.IsSidexis4ServerInstallationInvolved = source.IsSidexis4ServerInstallationInvolved;

            return targetModel;
        }

        /// <summary>
        /// Fills the model in place with fixed defaults. The host is the local machine name. The
        /// previous seed credentials are cleared to null, so the historical credentials in
        /// ToSqlServerInstanceCredentialsInfo start out empty. The two boolean flags are not
        /// changed.
        /// </summary>
        public static SqlServerProvisioningModel InitWithDefaultValues(
            this SqlServerProvisioningModel sqlServerProvisioningModel)
        {
            sqlServerProvisioningModel.RestartSqlServerInstanceTimeoutInSec = 60;
            sqlServerProvisioningModel.SqlServerHostName = Environment.MachineName;
            sqlServerProvisioningModel.SqlServerInstanceName = "SIDEXIS_SQL";
            sqlServerProvisioningModel.SqlServerInstancePort = 42916;
            sqlServerProvisioningModel.SqlServerSeedAdminUserName = "sa";
            sqlServerProvisioningModel.SqlServerSeedAdminUserPassword = "<seed-admin-password>";
            sqlServerProvisioningModel.PreviousSeedUserName = null;
            sqlServerProvisioningModel.PreviousSeedPassword = null;
            // The same path is the fallback in GetLocalSqlBackupSharePath, so a backup share that
            // cannot be resolved ends up in the same place as the default.
            sqlServerProvisioningModel.SidexisDbBackupShareLocalPath = @"C:\dbBackupShare";
            // Each call to an iterator creates new descriptor objects, so models initialised
            // separately never share credential instances.
            sqlServerProvisioningModel.SidexisDbBackupShareNtfsCredentials =
                GetBackupShareNtfsCredentialDescriptors().ToArray();
            sqlServerProvisioningModel.SidexisDbBackupShareNetCredentials =
                GetBackupShareNetCredentialDescriptors().ToArray();

            return sqlServerProvisioningModel;
        }

        public static SqlServerProvisioningModel PopulateBy(this SqlServerProvisioningModel sqlModel,
            InstallationEnvironmentDetectionInfo environmentDetectionInfo)
        {
            // Only the detection info is asserted. A null sqlModel fails at its first member
            // access instead.
            environmentDetectionInfo.AssertNotNull(nameof(environmentDetectionInfo));
            // A null or empty detected share keeps the path that is already there, for example the
            // default from InitWithDefaultValues.
            if (!string.IsNullOrEmpty(environmentDetectionInfo.DbBackupShare))
            {
                sqlModel.SidexisDbBackupShareLocalPath = GetLocalSqlBackupSharePath(environmentDetectionInfo.DbBackupShare);
            }
            sqlModel.SqlServerHostName = environmentDetectionInfo.SqlServer;
            sqlModel.SqlServerInstancePort = environmentDetectionInfo.SqlServerInstancePort;
            // Compares using the host that was just assigned from detection, ignoring case under
            // the current culture. For example, "HOST1" and "host1" give true.
            sqlModel.IsSqlServerOnSidexisServer = String.Equals(sqlModel.SqlServerHostName,
                environmentDetectionInfo.ServiceUriHostName, StringComparison.CurrentCultureIgnoreCase);
            sqlModel.PreviousSeedUserName = environmentDetectionInfo.DatabaseServerSeedUserName;
            sqlModel.PreviousSeedPassword = environmentDetectionInfo.DatabaseServerSeedPassword;

            return sqlModel;
        }

        /// <summary>
        /// Resolves a detected share to a local folder in three steps. A valid local path is used
        /// as it is. A valid UNC name that points at this machine is mapped to the folder behind
        /// the share. Any other input, such as a UNC name on a remote server or an invalid string,
        /// falls back to the default folder.
        /// </summary>
        private static string GetLocalSqlBackupSharePath(string dbBackupShare)
        {
            var localPath = new LocalPathName(dbBackupShare, true);
            if (localPath.IsValid)
            {
                return localPath.FolderFullPath;
            }

            var uncName = new UncName(dbBackupShare, true);
            if (uncName.IsValid && uncName.IsOnLocalHost)
            {
                var serverLocalPath = ShareHandler.GetLocalPath(uncName);
                if (serverLocalPath.IsValid)
                {
                    return serverLocalPath.FolderFullPath;
                }
            }

            return @"C:\dbBackupShare";
        }

        /// <summary>
        /// Builds a new DTO from the same fields that CopyTo reads, with the credential descriptors
        /// turned back into DTOs. A DTO made here and passed through CopyTo restores those fields.
        /// </summary>
        public static SqlServerProvisioningRestartDto ToSqlServerProvisioningRestartDto(
            this SqlServerProvisioningModel sourceModel)
        {
            var dto = new SqlServerProvisioningRestartDto
            {
                SqlServerHostName = sourceModel.SqlServerHostName,
                SqlServerInstanceName = sourceModel.SqlServerInstanceName,
                SqlServerInstancePort = sourceModel.SqlServerInstancePort,
                SqlServerSeedAdminUserName = sourceModel.SqlServerSeedAdminUserName,
                SqlServerSeedAdminUserPassword = sourceModel.SqlServerSeedAdminUserPassword,
                PreviousSeedUserName = sourceModel.PreviousSeedUserName,
                PreviousSeedPassword = sourceModel.PreviousSeedPassword,
                RestartSqlServerInstanceTimeoutInSec = sourceModel.RestartSqlServerInstanceTimeoutInSec,
                SidexisDbBackupShareLocalPath = sourceModel.SidexisDbBackupShareLocalPath,
                SidexisDbBackupShareNtfsCredentials = sourceModel.SidexisDbBackupShareNtfsCredentials
                    .Select(credential => credential.ToShareCredentialDto())
                    .ToArray(),
                SidexisDbBackupShareNetCredentials = sourceModel.SidexisDbBackupShareNetCredentials
                    .Select(credential => credential.ToShareCredentialDto())
                    .ToArray(),
                IsSidexis4ServerInstallationInvolved = sourceModel.IsSidexis4ServerInstallationInvolved
            };

            return dto;
        }


        /// <summary>
        /// Keeps only the instance address: host, instance name and port.
        /// </summary>
        public static SqlServerInstanceInfo ToSqlServerInstanceInfo(
            this SqlServerProvisioningModel sqlServerProvisioningModel)
        {
            return new SqlServerInstanceInfo(
                sqlServerProvisioningModel.SqlServerHostName,
                sqlServerProvisioningModel.SqlServerInstanceName,
                sqlServerProvisioningModel.SqlServerInstancePort);
        }

        /// <summary>
        /// The current seed admin credentials become the entered pair, and the previous seed
        /// credentials taken from detection become the historical pair.
        /// </summary>
        public static SqlServerInstanceCredentialsInfo ToSqlServerInstanceCredentialsInfo(
            this SqlServerProvisioningModel sqlServerProvisioningModel)
        {
            return new SqlServerInstanceCredentialsInfo
            {
                EnteredSeedUserName = sqlServerProvisioningModel.SqlServerSeedAdminUserName,
                EnteredSeedPassword = sqlServerProvisioningModel.SqlServerSeedAdminUserPassword,
                HistoricalSeedUserName = sqlServerProvisioningModel.PreviousSeedUserName,
                HistoricalSeedPassword = sqlServerProvisioningModel.PreviousSeedPassword
            };
        }

        /// <summary>
        /// Yields two entries, each with full control: the built-in Administrators group, found by
        /// its well-known SID, and a service account given by name.
        /// </summary>
        private static IEnumerable<ShareCredentialDescriptor> GetBackupShareNetCredentialDescriptors()
        {
            yield return new ShareCredentialDescriptor
            {
                WindowsAccountDescriptor =
                    new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                FileSystemRights = FileSystemRights.FullControl
            };

            yield return new ShareCredentialDescriptor
            {
                WindowsAccountDescriptor =
                    new WindowsAccountDescriptor("sidexis4service"),
                FileSystemRights = FileSystemRights.FullControl
            };
        }

        /// <summary>
        /// Yields the same two accounts and rights as the share-level list. The NTFS permissions
        /// are set up on their own, not derived from that list.
        /// </summary>
        private static IEnumerable<ShareCredentialDescriptor> GetBackupShareNtfsCredentialDescriptors()
        {
            yield return new ShareCredentialDescriptor
            {
                WindowsAccountDescriptor =
                    new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                FileSystemRights = FileSystemRights.FullControl
            };

            yield return new ShareCredentialDescriptor
            {
                WindowsAccountDescriptor =
                    new WindowsAccountDescriptor("sidexis4service"),
                FileSystemRights = FileSystemRights.FullControl
            };
        }
    }
}
