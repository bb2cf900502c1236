using System;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// The record a provisioning job stores about a server or station: the installed version and the
    /// environment it was set up with.
    /// </summary>
    public class ProvisioningJobDescriptor
    {
        public Guid Id { get; set; }

        public string Package { get; set; }

        public Guid PackageId { get; set; }

        public string Version { get; set; }

        public Guid VersionId { get; set; }

        public string Tenant { get; set; }

        public string Target { get; set; }

        public TargetType TargetType { get; set; }

        public JobType JobType { get; set; }

        public JobStatus JobStatus { get; set; }

        public DateTime? StartedAt { get; set; }

        public string ServiceUriHostName { get; set; }

        public int? ServiceUriPort { get; set; }

        public int? ServiceUriSslPort { get; set; }

        public int? AppServiceUriSslPort { get; set; }

        public int HighSecuredAppServicesPort { get; set; }

        public int SecuredDataServicesPort { get; set; }

        public string RabbitMqServerName { get; set; }

        public int RabbitMqServicePort { get; set; }

        public string DbServer { get; set; }

        public int? DbPort { get; set; }

        public string DbSqlServerInstance { get; set; }

        public bool DbSqlServerIsIntegratedSecurityAvailable { get; set; }

        public string DbSqlServerSeedUser { get; set; }

        public string DbSqlServerSeedPassword { get; set; }

        public string DbSqlServerAdminUser { get; set; }

        public string DbSqlServerAdminPassword { get; set; }

        public string DbSqlServerStandardUser { get; set; }

        public string DbSqlServerStandardPassword { get; set; }

        public string DbBackupShare { get; set; }

        public TimeSpan? DbBackupTime { get; set; }

        public int? DbBackupIntervallHours { get; set; }

        public int? DbBackupRetentionDays { get; set; }

        public string PdataPath { get; set; }

        public string SecurePDataPath { get; set; }

        public override string ToString()
        {
            return $"ID={Id} - Version={Version} - Target={Target} - Status={JobStatus}";
        }
    }
}
