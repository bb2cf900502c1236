/*
 * Carries the Sidexis database descriptor and a password for the S4 admin user configuration step.
 * The command implements only ICommand and keeps the password as a plain string.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepS4AdminUserConfiguration))]
    public class S4AdminUserConfigurationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
    {
        public DatabaseDescriptor SidexisDatabaseDescriptor { get; set; }

        public String S4AdminPassword { get; set; }
    }
}
