/*
 * Identifies a provisioning job whose stored data is deleted: the server and port to contact, the
 * databases involved, and the package, job and version IDs. All of these are exposed through
 * IDeleteProvisioningJob.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteServerJobDataDescription))]
    public class DeleteServerJobDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IDeleteProvisioningJob
    {
        public string ServerName { get; set; }

        public int ServicePort { get; set; }

        /// <summary>
        /// Stays null unless it is assigned, since the command performs no checks of its own.
        /// </summary>
        public IEnumerable<DatabaseDescriptor> DatabaseDescriptors { get; set; }

        public Guid PackageId { get; set; }

        public Guid ProvisioningJobId { get; set; }

        public Guid VersionId { get; set; }
    }
}
