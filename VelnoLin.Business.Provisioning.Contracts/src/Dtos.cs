using System;
using System.Security.AccessControl;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// A share right as stored in a restart file: the account (SID, well-known SID type or name) and the rights.
    /// </summary>
    public class ShareCredentialDto
    {
        public string AccountSid { get; set; }

        public string WellKnownSidType { get; set; }

        public string AccountName { get; set; }

        public FileSystemRights FileSystemRights { get; set; }
    }

    /// <summary>
    /// A SQL Server login as stored in a restart file.
    /// </summary>
    public class SqlServerAccountDto
    {
        public SqlServerAccountType SqlServerAccountType { get; set; }

        public string LoginName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// A product version as stored in a restart file.
    /// </summary>
    public class VersionDescriptorDto
    {
        public string Package { get; set; }

        public Guid PackageId { get; set; }

        public string Version { get; set; }

        public Guid VersionId { get; set; }

        public string Tenant { get; set; }
    }
}
