/*
 * Carries SQL Server provisioning settings: instance address and restart timeout, seed admin and
 * previous seed credentials, the database backup share path with its share and NTFS credential
 * lists, and two placement flags.
 */
using VelnoLin.Infrastructure.Core.IO;

namespace Evvovik.Business.Provisioning.Models
{
    public class SqlServerProvisioningModel
    {
        public int RestartSqlServerInstanceTimeoutInSec { get; set; }
        
        public string SidexisDbBackupShareLocalPath { get; set; }
        
        public ShareCredentialDescriptor[] SidexisDbBackupShareNetCredentials { get; set; }
        
        public ShareCredentialDescriptor[] SidexisDbBackupShareNtfsCredentials { get; set; }

        public string SqlServerHostName { get; set; }
        
        public string SqlServerInstanceName { get; set; }
        
        public int SqlServerInstancePort { get; set; }

        public string SqlServerSeedAdminUserName { get; set; }
        
        public string SqlServerSeedAdminUserPassword { get; set; }

        public string PreviousSeedUserName { get; set; }
        
        public string PreviousSeedPassword { get; set; }

        /// <summary>
        /// The SQL Server chain factory context negates this flag into both CreateSqlBackupShare
        /// and DeleteSqlBackupShareAllowed.
        /// </summary>
        public bool IsSqlServerOnSidexisServer { get; set; }
        
        /// <summary>
        /// Negated into SetSaPasswordPossiblyRequired by the same context.
        /// </summary>
        public bool IsSidexis4ServerInstallationInvolved { get; set; }
    }
}
