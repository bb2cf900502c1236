/*
 * Carries what SQL Server provisioning reads after the restart: host, instance and port, the seed
 * admin and previous seed credentials, the users to authorize, and the backup share's local path
 * with its share and NTFS credentials.
 */
using VelnoLin.Business.Provisioning.Contracts;


namespace Evvovik.Business.Provisioning.Contracts
{
	public class SqlServerProvisioningRestartDto
	{
		/// <summary>
		/// Array members stay null unless they are set.
		/// </summary>
		public SqlServerAccountDto[] DatabaseUsersToAuthorize { get; set; }

		public int RestartSqlServerInstanceTimeoutInSec { get; set; }

		public string SidexisDbBackupShareLocalPath { get; set; }

		public ShareCredentialDto[] SidexisDbBackupShareNetCredentials { get; set; }

		public ShareCredentialDto[] SidexisDbBackupShareNtfsCredentials { get; set; }

		public string SqlServerHostName { get; set; }

		public string SqlServerInstanceName { get; set; }

		public int SqlServerInstancePort { get; set; }

		public string SqlServerSeedAdminUserName { get; set; }

		public string SqlServerSeedAdminUserPassword { get; set; }

		public string PreviousSeedUserName { get; set; }

		public string PreviousSeedPassword { get; set; }

		public bool IsSidexis4ServerInstallationInvolved { get; set; }
	}
}
