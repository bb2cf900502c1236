/*
 * Pairs a configuration file path with a database descriptor for the user Hibernate configuration
 * step. It uses the same IHibernateConfiguration contract as the admin command, and neither value
 * is checked here.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepHibernateUserConfigurationDescription))]
    public class HibernateUserConfigurationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IHibernateConfiguration
    {
        public string ConfigFile { get; set; }

        public DatabaseDescriptor DatabaseDescriptor { get; set; }
    }
}
