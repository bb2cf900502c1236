/*
 * Property bag for creating or replacing the backup share: its name, local path and description,
 * plus two separate credential sets, one of NTFS credential descriptors and one of net-share
 * credential descriptors. Nothing is initialized or validated here.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.IO;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepCreateOrReplaceSqlServerBackupShareDescription))]
    public class CreateOrReplaceSqlServerBackupShareCommand : ICreateOrReplaceSqlServerBackupShare, ICommand
    {
        public string ShareName { get; set; }
        public string ShareLocalPath { get; set; }
        public string ShareDescription { get; set; }
        public IEnumerable<ShareCredentialDescriptor> ShareNtfsCredentialDescriptors { get; set; }
        public IEnumerable<ShareCredentialDescriptor> ShareNetCredentialDescriptors { get; set; }
    }
}
